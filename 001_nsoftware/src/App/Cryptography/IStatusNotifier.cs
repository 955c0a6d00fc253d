/*
 * Single callback reporting a numeric code with a message.
 */
namespace App.Cryptography{
public interface IStatusNotifier{void Notify(int code ,string message);}}
