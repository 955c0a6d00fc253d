/*
 * Receiver for status codes, message records, progress counts and packets, each packet given as
 * header and body in both byte and text form with an offset and length.
 */
namespace App.Cryptography{
public interface IPacketSink{void ReportStatus(int code ,string message);void ReportMessage(int code ,string id ,string sender ,bool flag ,string subject ,string text ,string extra);void ReportProgress(int
 current ,int total);void ReportPacket(byte[] header ,string headerText ,byte[] body ,string bodyText ,int offset ,int length);}}
