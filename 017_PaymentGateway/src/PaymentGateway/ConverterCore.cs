using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace PaymentGateway {
  /// <summary>Engine of Achconverter: NACHA (94-character records) to XML and back, with file totals.</summary>
  internal sealed class ConverterCore : StringHelper {
    // Field layouts per record type: name:width, numeric fields end in ":n" (zero-filled), right-justified ones in ":r".
    private static readonly Dictionary<char, string[]> Layouts = new Dictionary<char, string[]> {
      { '1', new[] { "FileHeader", "RecordTypeCode:1:n", "PriorityCode:2:n", "ImmediateDestination:10:r", "ImmediateOrigin:10", "FileCreationDate:6:n", "FileCreationTime:4:n", "FileIDModifier:1", "RecordSize:3:n", "BlockingFactor:2:n", "FormatCode:1:n", "ImmediateDestinationName:23", "ImmediateOriginName:23", "ReferenceCode:8" } },
      { '5', new[] { "BatchHeader", "RecordTypeCode:1:n", "ServiceClassCode:3:n", "CompanyName:16", "CompanyDiscretionaryData:20", "CompanyIdentification:10", "StandardEntryClassCode:3", "CompanyEntryDescription:10", "CompanyDescriptiveDate:6", "EffectiveEntryDate:6:n", "SettlementDate:3", "OriginatorStatusCode:1", "OriginatingDFIIdentification:8:n", "BatchNumber:7:n" } },
      { '6', new[] { "EntryDetail", "RecordTypeCode:1:n", "TransactionCode:2:n", "ReceivingDFIIdentification:8:n", "CheckDigit:1:n", "DFIAccountNumber:17", "Amount:10:n", "IndividualIdentificationNumber:15", "IndividualName:22", "DiscretionaryData:2", "AddendaRecordIndicator:1:n", "TraceNumber:15:n" } },
      { '7', new[] { "Addenda", "RecordTypeCode:1:n", "AddendaTypeCode:2:n", "PaymentRelatedInformation:80", "AddendaSequenceNumber:4:n", "EntryDetailSequenceNumber:7:n" } },
      { '8', new[] { "BatchControl", "RecordTypeCode:1:n", "ServiceClassCode:3:n", "EntryAddendaCount:6:n", "EntryHash:10:n", "TotalDebitAmount:12:n", "TotalCreditAmount:12:n", "CompanyIdentification:10", "MessageAuthenticationCode:19", "Reserved:6", "OriginatingDFIIdentification:8:n", "BatchNumber:7:n" } },
      { '9', new[] { "FileControl", "RecordTypeCode:1:n", "BatchCount:6:n", "BlockCount:6:n", "EntryAddendaCount:8:n", "EntryHash:10:n", "TotalDebitAmount:12:n", "TotalCreditAmount:12:n", "Reserved:39" } },
    };

    private readonly IAchConverter owner;
    private string inputFile = "", inputString = "", outputFile = "", outputString = "";
    private Stream inputStream, outputStream;
    private int verifyMode;
    private long batchCount, blockCount, creditTotal, debitTotal, entryHash;
    private int entryCount;

    public ConverterCore(object owner, object syncRoot) : base(syncRoot) { this.owner = owner as IAchConverter; }

    public string GetInputFile() { return inputFile; }
    public int SetInputFile(string value) { inputFile = value ?? ""; return 0; }
    public string GetInputString() { return inputString; }
    public int SetInputString(string value) { inputString = value ?? ""; return 0; }
    public string GetOutputFile() { return outputFile; }
    public int SetOutputFile(string value) { outputFile = value ?? ""; return 0; }
    public string GetOutputString() { return outputString; }
    public int GetVerifyMode() { return verifyMode; }
    public int SetVerifyMode(int value) { verifyMode = value; return 0; }
    public long GetFileBatchCount() { return batchCount; }
    public long GetFileBlockCount() { return blockCount; }
    public string GetFileCreditTotal() { return creditTotal.ToString(); }
    public string GetFileDebitTotal() { return debitTotal.ToString(); }
    public int GetFileEntryCount() { return entryCount; }
    public string GetFileEntryHash() { return entryHash.ToString(); }
    public void SetInputStream(Stream s) { inputStream = s; }
    public void SetOutputStream(Stream s) { outputStream = s; }

    public void Reset() {
      inputFile = inputString = outputFile = outputString = "";
      inputStream = outputStream = null; verifyMode = 0;
      batchCount = blockCount = creditTotal = debitTotal = entryHash = 0; entryCount = 0;
    }

    /// <summary>The XSD of the XML this engine writes, built from the record layouts.</summary>
    public string GetSchema() {
      var sb = new StringBuilder("<?xml version=\"1.0\"?><xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">");
      foreach (string[] layout in Layouts.Values) {
        sb.Append("<xs:element name=\"").Append(layout[0]).Append("\"><xs:complexType><xs:sequence>");
        for (int i = 1; i < layout.Length; i++)
          sb.Append("<xs:element name=\"").Append(layout[i].Split(':')[0]).Append("\" type=\"xs:string\"/>");
        sb.Append("</xs:sequence></xs:complexType></xs:element>");
      }
      return sb.Append("</xs:schema>").ToString();
    }

    private string ReadInput() {
      if (inputStream != null) return new StreamReader(inputStream, Encoding.ASCII).ReadToEnd();
      if (inputFile.Length > 0) return File.ReadAllText(inputFile, Encoding.ASCII);
      if (inputString.Length > 0) return inputString;
      throw new GatewayException(-1, "No input: set InputFile, InputString or an input stream.");
    }

    private void WriteOutput(string data) {
      outputString = "";
      if (outputStream != null) { byte[] b = Encoding.ASCII.GetBytes(data); outputStream.Write(b, 0, b.Length); outputStream.Flush(); }
      else if (outputFile.Length > 0) File.WriteAllText(outputFile, data, Encoding.ASCII);
      else outputString = data;
    }

    /// <summary>ConvertACH: reads the ACH records and writes them as XML, batches grouped.</summary>
    public void ConvertACH() {
      List<string[]> records = new List<string[]>();
      foreach (string raw in ReadInput().Replace("\r", "").Split('\n')) {
        if (raw.Trim().Length == 0 || raw.Trim('9').Length == 0) continue; // blank or block filler
        string line = raw.PadRight(94);
        string[] layout;
        if (!Layouts.TryGetValue(line[0], out layout)) throw new GatewayException(-1, "Unknown ACH record type '" + line[0] + "'.");
        string[] values = new string[layout.Length];
        values[0] = layout[0];
        for (int i = 1, pos = 0; i < layout.Length; i++) {
          int w = int.Parse(layout[i].Split(':')[1]);
          values[i] = line.Substring(pos, w).Trim(); pos += w;
        }
        records.Add(values);
      }
      Verify(records);
      var sb = new StringBuilder();
      using (XmlWriter xw = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true })) {
        xw.WriteStartElement("ACHFile");
        foreach (string[] r in records) {
          if (r[0] == "BatchHeader") xw.WriteStartElement("Batch");
          xw.WriteStartElement(r[0]);
          string[] layout = LayoutOf(r[0]);
          for (int i = 1; i < layout.Length; i++) xw.WriteElementString(layout[i].Split(':')[0], r[i]);
          xw.WriteEndElement();
          if (r[0] == "BatchControl") xw.WriteEndElement();
        }
        xw.WriteEndElement();
      }
      WriteOutput(sb.ToString());
    }

    /// <summary>ConvertXML: reads the XML records in document order and writes fixed-width ACH records.</summary>
    public void ConvertXML() {
      XmlDocument doc = new XmlDocument();
      try { doc.LoadXml(ReadInput()); }
      catch (XmlException ex) { throw new GatewayException(ex, -1, "Invalid XML input: " + ex.Message); }
      List<string[]> records = new List<string[]>();
      foreach (XmlNode node in doc.SelectNodes("//*")) {
        string[] layout = LayoutOf(node.Name);
        if (layout == null) continue;
        string[] values = new string[layout.Length];
        values[0] = layout[0];
        for (int i = 1; i < layout.Length; i++) {
          XmlNode f = node.SelectSingleNode(layout[i].Split(':')[0]);
          values[i] = f == null ? "" : f.InnerText.Trim();
        }
        if (values[1].Length == 0) values[1] = KeyOf(node.Name).ToString();
        records.Add(values);
      }
      Verify(records);
      var sb = new StringBuilder();
      foreach (string[] r in records) {
        string[] layout = LayoutOf(r[0]);
        for (int i = 1; i < layout.Length; i++) {
          string[] f = layout[i].Split(':');
          int w = int.Parse(f[1]);
          string v = r[i].Length > w ? r[i].Substring(0, w) : r[i];
          sb.Append(f.Length > 2 ? v.PadLeft(w, f[2] == "n" ? '0' : ' ') : v.PadRight(w));
        }
        sb.Append("\r\n");
      }
      int lines = records.Count;
      for (; lines % 10 != 0; lines++) sb.Append(new string('9', 94)).Append("\r\n");
      WriteOutput(sb.ToString());
    }

    private static string[] LayoutOf(string name) {
      foreach (string[] l in Layouts.Values) if (l[0] == name) return l;
      return null;
    }
    private static char KeyOf(string name) {
      foreach (KeyValuePair<char, string[]> kv in Layouts) if (kv.Value[0] == name) return kv.Key;
      return ' ';
    }
    private static int Index(string[] layout, string field) {
      for (int i = 1; i < layout.Length; i++) if (layout[i].StartsWith(field + ":")) return i;
      return -1;
    }
    private static long Num(string v) { long n; return long.TryParse(v, out n) ? n : 0; }

    /// <summary>Sums the entries per batch and file, then checks or rewrites the control records by VerifyMode.</summary>
    private void Verify(List<string[]> records) {
      long bCount = 0, bHash = 0, bDebit = 0, bCredit = 0, fCount = 0, fHash = 0, fDebit = 0, fCredit = 0, batches = 0;
      string[] entry = Layouts['6'], bctl = Layouts['8'], fctl = Layouts['9'];
      foreach (string[] r in records) {
        switch (r[0]) {
          case "BatchHeader": bCount = bHash = bDebit = bCredit = 0; batches++; break;
          case "EntryDetail":
            bCount++;
            bHash += Num(r[Index(entry, "ReceivingDFIIdentification")]);
            long amount = Num(r[Index(entry, "Amount")]);
            if (Num(r[Index(entry, "TransactionCode")]) % 10 <= 4) bCredit += amount; else bDebit += amount;
            break;
          case "Addenda": bCount++; break;
          case "BatchControl":
            bHash %= 10000000000L;
            Check(r, bctl, "EntryAddendaCount", bCount, "batch entry/addenda count");
            Check(r, bctl, "EntryHash", bHash, "batch entry hash");
            Check(r, bctl, "TotalDebitAmount", bDebit, "batch debit total");
            Check(r, bctl, "TotalCreditAmount", bCredit, "batch credit total");
            fCount += bCount; fHash += bHash; fDebit += bDebit; fCredit += bCredit;
            break;
          case "FileControl":
            fHash %= 10000000000L;
            Check(r, fctl, "BatchCount", batches, "file batch count");
            Check(r, fctl, "BlockCount", (records.Count + 9) / 10, "file block count");
            Check(r, fctl, "EntryAddendaCount", fCount, "file entry/addenda count");
            Check(r, fctl, "EntryHash", fHash, "file entry hash");
            Check(r, fctl, "TotalDebitAmount", fDebit, "file debit total");
            Check(r, fctl, "TotalCreditAmount", fCredit, "file credit total");
            break;
        }
      }
      batchCount = batches; blockCount = (records.Count + 9) / 10; entryCount = (int)fCount;
      entryHash = fHash % 10000000000L; debitTotal = fDebit; creditTotal = fCredit;
    }

    private void Check(string[] record, string[] layout, string field, long computed, string what) {
      int i = Index(layout, field);
      if (verifyMode == 1) record[i] = computed.ToString();
      else if (verifyMode == 0 && Num(record[i]) != computed)
        throw new GatewayException(-1, "The " + what + " (" + Num(record[i]) + ") does not match the computed value " + computed + ".");
    }
  }
}
