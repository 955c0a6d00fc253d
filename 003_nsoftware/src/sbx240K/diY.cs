/*
 * Wraps an ASiC container so it can be opened or created from a file, a stream or a byte array,
 * listed, verified, extracted from, edited and saved again. Jb() opens it for editing through b(),
 * M(), u(), the optional O() and R(); JJ(bool) then saves and closes it. Jx, Jb(string) and Jg
 * work on the open container held in gcu. Signature records live in epm, indexed by a flat number
 * that counts one record per CAdES or XAdES entry and one per timestamp. Validator events write to
 * epq, the record currently being verified.
 */
using System;
using System.IO;

namespace sbx240K
{
  public class diY : vt
  {
    /// <summary>
    /// The open container. It is null whenever no document is open; b() and b(bool) refuse to open
    /// a second one, and JJ, Jx, Jb(string) and Jg refuse to run without one.
    /// </summary>
    protected SBASiCContainer.TElASiCContainer gcu;
    /// <summary>
    /// Created only in the constructor and passed to Qe.G in vo(). InitAttributes does not touch
    /// it, so it lasts for the whole instance.
    /// </summary>
    protected SBDiskFSAdapter.TElDiskFileSystemAdapter Y;
    /// <summary>
    /// Target passed to every gcu.Extract call in Jb(string) and Jg. InitAttributes resets it to
    /// empty.
    /// </summary>
    protected string gcv;
    /// <summary>
    /// Each run of InitAttributes replaces it with a fresh MemoryStream, after any earlier one has
    /// been passed to Qe.G.
    /// </summary>
    protected System.IO.MemoryStream gcw;
    /// <summary>
    /// Edit-mode flag. It is true only between a successful Jb() and the next JJ(bool): Jb refuses
    /// to start while it is set, and JJ refuses to run while it is not.
    /// </summary>
    protected bool gcx;
    /// <summary>
    /// Update mode handed to the save step in JJ(bool). The constructor sets it to false and
    /// InitAttributes leaves it alone.
    /// </summary>
    protected bool gcy;
    /// <summary>
    /// Read only when a new container is created. True selects asfExtended; false selects
    /// asfSimple, which allows just one input document.
    /// </summary>
    protected bool gcz;
    /// <summary>
    /// While true, the extraction-start and extraction-finish handlers return at once and the
    /// container extracts with its own settings. Jb(string) and Jg clear it for their extraction
    /// and set it again in finally, so the handlers act only during those calls.
    /// </summary>
    protected bool gda;
    /// <summary>
    /// Set by the extraction-start handler when it supplies its own MemoryStream. It tells the
    /// finish handler to copy that stream into emo.
    /// </summary>
    protected bool gdb;
    /// <summary>
    /// Value behind the UseUTF8Filenames property. pK applies it to each new container, and it
    /// defaults to true.
    /// </summary>
    protected bool gdc;
    /// <summary>
    /// Value behind the Overwrite property. When false, an output file that already exists is an
    /// error while opening.
    /// </summary>
    protected bool gdd;
    /// <summary>
    /// Flat list of entry records filled by M(). It is cleared on close and before each listing.
    /// </summary>
    protected dCw gde;
    /// <summary>
    /// MemoryStream built from eml while opening. It is kept here while the container is open and
    /// handed on at close or reset.
    /// </summary>
    protected System.IO.Stream gdf;
    /// <summary>
    /// Puts the instance back into its no-document state. The constructor and ve() both call it,
    /// and it calls gde.Clear(), so gde must already exist. Defaults after the reset: gda and gdc
    /// true, the other flags false, gcv empty.
    /// </summary>
    private void InitAttributes()
    {
      object obj;
      if (gcu != null)
      {
        obj = gcu;
        Qe.G(ref obj);
        gcu = (SBASiCContainer.TElASiCContainer)obj;
      }

      gde.Clear();
      if (gcw != null)
      {
        obj = gcw;
        Qe.G(ref obj);
        gcw = (System.IO.MemoryStream)obj;
      }

      gcw = new System.IO.MemoryStream();
      if (gdf != null)
      {
        obj = gdf;
        Qe.G(ref obj);
        gdf = (System.IO.Stream)obj;
        // gdf is nulled after Qe.G so that O(bool) does not find the stream a second time.
        gdf = null;
      }

      gcv = "";
      gcz = false;
      gcx = false;
      gda = true;
      gdb = false;
      gdc = true;
      gdd = false;
    }

    /// <summary>
    /// Virtual factory for the container; b() and b(bool) assign its result to gcu. The container
    /// is built with no owner component and takes its filename encoding from gdc, so a change to
    /// UseUTF8Filenames applies only to containers created afterwards.
    /// </summary>
    protected virtual SBASiCContainer.TElASiCContainer pK()
    {
      SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
      container.UseUTF8Filenames = gdc;
      ((vn)this).h();
      return container;
    } //InternalCreateContainer

    /// <summary>
    /// Empty hook. O(bool) calls it right after gcu.Close() and before gcu is passed to Qe.G.
    /// </summary>
    protected virtual void pH()
    {
    }

    /// <summary>
    /// Checks the input and output settings, opens the container from emj, emk or eml, and returns
    /// the MemoryStream it built from eml. It returns null for file or stream input. Every check
    /// runs before Open, so a rejected combination leaves the container unopened.
    /// </summary>
    protected System.IO.Stream J(SBASiCContainer.TElASiCContainer container)
    {
      bool noInput;
      // noInput is true only when Qe.W(emj) holds, emk is null and eml is null or empty; a null
      // eml counts as length 0.
      if (!Qe.W(emj) ? false : emk == null)
      {
        byte[] inputBytes = eml;
        int inputLength;
        if (inputBytes != null)
          inputLength = inputBytes.Length;
        else
        {
          inputLength = 0;
        }

        noInput = inputLength == 0;
      }
      else
        noInput = false;

      if (noInput)
        Qe.y(1048578, "Neither input filename nor an input stream have been provided");
      if (SBStrUtils.__Global.StringIsEmpty(emj) ? false : !(emk == null))
        Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
      if (SBStrUtils.__Global.StringIsEmpty(emj) ? false : !System.IO.File.Exists(emj))
        Qe.y(16777221, "The input file does not exist");
      if (SBStrUtils.__Global.StringIsEmpty(emm) ? false : !(emn == null))
        Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
      // When the output file exists and gdd is false, this is an error. With gdd true, the name is
      // passed to Qe.vZ, unless the input and output names are equal; in that case the file is
      // left for the no-argument Compress in the save step.
      if (SBStrUtils.__Global.StringIsEmpty(emm) ? false : System.IO.File.Exists(emm))
        if (!gdd)
          Qe.y(16777222, "The output file with this name already exists");
        else if (!SBStrUtils.__Global.StringEquals(emj, emm)) Qe.vZ(emm);
      emo = Qe.P(emo, 0);
      System.IO.Stream inputStream = null;
      try
      {
        // Without a filename, a non-empty eml takes priority over emk. With a filename, eml is
        // ignored and the file is opened; the second argument is true unless the input and output
        // names are equal.
        if (SBStrUtils.__Global.StringIsEmpty(emj))
        {
          byte[] data = eml;
          int dataLength;
          if (data != null)
            dataLength = data.Length;
          else
          {
            dataLength = 0;
          }

          if (dataLength > 0)
          {
            inputStream = new System.IO.MemoryStream();
            System.IO.Stream target = inputStream;
            byte[] buffer = eml;
            int offset = 0;
            byte[] lengthSource = eml;
            int count;
            if (lengthSource != null)
              count = lengthSource.Length;
            else
            {
              count = 0;
            }

            target.Write(buffer, offset, count);
            // The stream is rewound after writing, because otherwise Open would start reading at
            // the end of the bytes just written.
            inputStream.Position = 0L;
            container.Open(inputStream);
          }
          else
            container.Open(emk);
        }
        else
          container.Open(emj, !SBStrUtils.__Global.StringEquals(emj, emm));
      }
      catch (System.Exception ex)
      {
        zs.u(ex, "Failed to load the ASiC container");
      }

      // Returned so that the caller can keep the byte-built stream in gdf for as long as the
      // container is open.
      return inputStream;
    } //OpenContainer

    /// <summary>
    /// Writes the container to the first target that is set. With no emm and no emn, it goes to a
    /// temporary MemoryStream whose contents zs.O turns into emo. With emn set, it goes to that
    /// stream. When emm equals emj, Compress() runs with no target. Otherwise it goes to the file
    /// emm. Failures go to zs.u.
    /// </summary>
    protected void J(SBASiCContainer.TElASiCContainer container, bool updateMode)
    {
      try
      {
        container.UpdateMode = updateMode;
        if (SBStrUtils.__Global.StringIsEmpty(emm))
          if (emn == null)
          {
            System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
            try
            {
              container.Compress((System.IO.Stream)outputStream);
              emo = zs.O(outputStream);
            }
            finally
            {
              object obj = outputStream;
              Qe.G(ref obj);
              outputStream = (System.IO.MemoryStream)obj;
            }
          }
          else
          {
            try
            {
              container.Compress(emn);
            }
            finally
            {
            }
          }
        else if (SBStrUtils.__Global.StringEquals(emj, emm)) container.Compress();
        else container.Compress(emm);
      }
      catch (System.Exception ex)
      {
        zs.u(ex, "Failed to compress the ASiC container");
      }
    } //CompressContainer

    /// <summary>
    /// Opens an existing container only and never creates one, so missing input is reported by the
    /// checks in J(container).
    /// </summary>
    protected void b()
    {
      if (gcu != null) Qe.y(1048579, "The document is already opened");
      gcu = this.pK();
      gdf = J(gcu);
    } //PrepareOpenContainer

    /// <summary>
    /// Opens the input, or creates an empty container when no input of any kind is given.
    /// multipleInputs says whether more than one document will be added, which the simple form does
    /// not allow.
    /// </summary>
    protected void b(bool multipleInputs)
    {
      if (gcu != null) Qe.y(1048579, "The document is already opened");
      gcu = this.pK();
      bool createNew;
      // createNew needs emj empty, emk null and eml null or empty; any single input switches to
      // opening.
      if (!SBStrUtils.__Global.StringIsEmpty(emj) ? false : !(emk != null))
      {
        byte[] inputBytes = eml;
        int inputLength;
        if (inputBytes != null)
          inputLength = inputBytes.Length;
        else
        {
          inputLength = 0;
        }

        createNew = inputLength == 0;
      }
      else
        createNew = false;

      if (createNew)
      {
        gcu.CreateContainer();
        if (gcz) gcu.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
        else
        {
          gcu.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
          // This check comes after CreateContainer, so gcu is already assigned when the error is
          // raised. Example: gcz is false and two documents are given, so the simple form is set
          // and then error 1048578 follows.
          if (multipleInputs) Qe.y(1048578, "ASiC-S can only be used with a single input document");
        }
      } //Creation
      else
      {
        gdf = J(gcu);
        // An opened container keeps the form it was saved with, so gcz plays no part here; only
        // the loaded form is checked.
        if (gcu.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple)
          if (multipleInputs)
            Qe.y(1048578, "ASiC-S can only be used with a single input document");
      }
    } //OpenContainer

    /// <summary>
    /// Walks one directory level and recurses into each subdirectory, so gde receives entries
    /// depth-first: a directory's record comes just before those of its children. Each record is
    /// filled from its entry by X and given f = 1 before it is added.
    /// </summary>
    protected void M(SBArcZip.TElZipArchiveDirectoryEntry directory)
    {
      // Loop idiom used throughout this class: last becomes the count, and the do-while visits
      // indices 0 to count - 1. Example: 3 entries give last 2, then 3, and the loop visits 0, 1
      // and 2. With 0 entries last is -1 and the body is skipped.
      int last = directory.EntriesCount - 1;
      int index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          dCB item = new dCB();
          try
          {
            item.X(directory[index]);
            item.f = 1;
            gde.Add(item);
          }
          finally
          {
            object obj = item;
            Qe.G(ref obj);
            item = (dCB)obj;
          }

          if (directory[index].IsDirectory)
            M(directory[index]);
          index++;
        } while (index != last);
      }
    }

    /// <summary>
    /// Rebuilds the listing from the root directory. Clearing first keeps repeated calls from
    /// duplicating records.
    /// </summary>
    protected void M()
    {
      gde.Clear();
      M(gcu.Directory);
    } //ListContainer

    /// <summary>
    /// Builds the signature list without verifying anything: one dta per CAdES entry, per XAdES
    /// entry and per timestamp, appended to epm in container order. signatureIndex is each record's
    /// position in epm. Example: a CAdES signature with 2 entries, then a timestamp, then a XAdES
    /// signature with 1 entry gives indices 0, 1, 2 and 3. O(), u(int) and R(int) repeat this walk,
    /// so the order must stay the same in all four.
    /// </summary>
    protected void u()
    {
      // The lists filled by an earlier listing are emptied and epq is reset to epp, so no records
      // from a previous document survive.
      gK();
      enf.Clear();
      eni.Clear();
      enl.Clear();
      epm.Clear();
      epq = epp;
      epr.Clear();
      string signedEntryName;
      // Only a simple-form container that has a signed entry gives a name to record on each
      // signature; otherwise the name is empty.
      if (gcu.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple ? !(gcu.ASiCSSignedEntry() == null) : false)
        signedEntryName = gcu.ASiCSSignedEntry().FileName;
      else
        signedEntryName = "";
      // One set of storages serves every ASiC signature and is cleared before each extraction, so
      // one signature's elements never count for the next. All three are passed to Qe.G in
      // finally.
      SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
      SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
      try
      {
        int signatureIndex = 0;
        int lastSignature = gcu.ASiCSignatureCount - 1;
        int asicIndex = 0;
        if (asicIndex <= lastSignature)
        {
          lastSignature++;
          do
          {
            SBASiCContainer.TElASiCSignature asicSignature = gcu.get_ASiCSignatures(asicIndex);
            dta info = null;
            SBASiCContainer.TElASiCCAdESSignature cadesSignature;
            int lastEntry, entryIndex;
            SBASiCContainer.TElASiCCAdESSignatureEntry cadesEntry;
            SBX509.TElX509Certificate signingCert;
            if (asicSignature is SBASiCContainer.TElASiCCAdESSignature)
            {
              cadesSignature = asicSignature as SBASiCContainer.TElASiCCAdESSignature;
              lastEntry = cadesSignature.SignatureEntryCount - 1;
              entryIndex = 0;
              if (entryIndex <= lastEntry)
              {
                lastEntry++;
                do
                {
                  cadesEntry = cadesSignature[entryIndex];
                  info = new dta();
                  epm.df(info);
                  ((vp)info).n = this;
                  info.W(cadesSignature, cadesEntry, signedEntryName);
                  // FindSigningCertificate is tried first. When it returns null, the certificate
                  // is looked up from the Signer identifier through d.
                  signingCert = cadesEntry.Signature.FindSigningCertificate();
                  if (signingCert == null) signingCert = d(cadesEntry.Signature.Signer);
                  V((vp)info, signingCert);
                  int lastTimestamp = cadesEntry.Signature.TimestampCount - 1;
                  int timestampIndex = 0;
                  if (timestampIndex <= lastTimestamp)
                  {
                    lastTimestamp++;
                    do
                    {
                      // Each timestamp is reported with a type code: 12 for signature timestamps,
                      // 5 for content timestamps, and for validation timestamps the code dda.Lh
                      // gives for the timestamp's own type.
                      a(signatureIndex, cadesEntry.Signature.get_Timestamps(timestampIndex).Info, 12);
                      timestampIndex++;
                    } while (timestampIndex != lastTimestamp);
                  }

                  lastTimestamp = cadesEntry.Signature.ContentTimestampCount - 1;
                  timestampIndex = 0;
                  if (timestampIndex <= lastTimestamp)
                  {
                    lastTimestamp++;
                    do
                    {
                      a(signatureIndex, cadesEntry.Signature.get_ContentTimestamps(timestampIndex).Info, 5);
                      timestampIndex++;
                    } while (timestampIndex != lastTimestamp);
                  }

                  lastTimestamp = cadesEntry.Signature.ValidationTimestampCount - 1;
                  timestampIndex = 0;
                  if (timestampIndex <= lastTimestamp)
                  {
                    lastTimestamp++;
                    do
                    {
                      a(signatureIndex, cadesEntry.Signature.get_ValidationTimestamps(timestampIndex).Info, dda.Lh(cadesEntry.Signature.get_ValidationTimestamps(timestampIndex).TimestampType));
                      timestampIndex++;
                    } while (timestampIndex != lastTimestamp);
                  }

                  // epy is true when any of the three timestamp counts is above zero. Example:
                  // counts 0, 0 and 1. The first test yields false, its negation is true, so
                  // ValidationTimestampCount > 0 decides and gives true.
                  info.epy = !(cadesEntry.Signature.TimestampCount <= 0 ? cadesEntry.Signature.ContentTimestampCount > 0 : true) ? cadesEntry.Signature.ValidationTimestampCount > 0 : true;
                  signatureIndex++;
                  entryIndex++;
                } while (entryIndex != lastEntry);
              }
            }
            else if (asicSignature is SBASiCContainer.TElASiCXAdESSignature)
            {
              SBASiCContainer.TElASiCXAdESSignature xadesSignature = asicSignature as SBASiCContainer.TElASiCXAdESSignature;
              lastEntry = xadesSignature.SignatureEntryCount - 1;
              entryIndex = 0;
              if (entryIndex <= lastEntry)
              {
                lastEntry++;
                do
                {
                  info = new dta();
                  epm.df(info);
                  ((vp)info).n = this;
                  // The XML verifier and the XAdES processor are each used only when present.
                  // Without a processor, T, h and A are skipped, but the record is still filled
                  // and counted.
                  if (xadesSignature[entryIndex].Verifier != null)
                    M(xadesSignature[entryIndex].Verifier, (vr)info);
                  SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor;
                  if (xadesVerifier != null)
                  {
                    T(xadesVerifier);
                    h(xadesVerifier, (vr)info);
                    A(signatureIndex, xadesVerifier);
                  }

                  info.F(xadesSignature, xadesSignature[entryIndex], signedEntryName);
                  signingCert = xadesSignature[entryIndex].SigningCertificate;
                  V((vp)info, signingCert);
                  signatureIndex++;
                  entryIndex++;
                } while (entryIndex != lastEntry);
              }
            }
            else if (asicSignature is SBASiCContainer.TElASiCTimestamp)
            {
              SBASiCContainer.TElASiCTimestamp timestamp = asicSignature as SBASiCContainer.TElASiCTimestamp;
              info = new dta();
              epm.df(info);
              ((vp)info).n = this;
              // A timestamp always makes exactly one record, with no entry loop.
              info.Yt(timestamp, signedEntryName);
              signingCert = timestamp.TSPInfo.GetSignerCertificate();
              V((vp)info, signingCert);
              signatureIndex++;
            }

            certStorage.Clear();
            crlStorage.Clear();
            ocspStorage.Clear();
            // Validation elements are gathered once per ASiC signature, not once per entry.
            asicSignature.ExtractAllValidationElements(certStorage, crlStorage, ocspStorage);
            // info is the last record created for this ASiC signature, so when a signature has
            // several entries, only the last one receives eqi, eqj and F. With no records created
            // info is null, and c, Ln and LU still run with their results dropped.
            if (info != null)
            {
              info.eqi = c((SBCustomCertStorage.TElCustomCertStorage)certStorage);
              info.eqj = Ln((SBCRLStorage.TElCustomCRLStorage)crlStorage);
              ((vp)info).F = LU(ocspStorage);
            }
            else
            {
              c((SBCustomCertStorage.TElCustomCertStorage)certStorage);
              Ln((SBCRLStorage.TElCustomCRLStorage)crlStorage);
              LU(ocspStorage);
            }

            asicIndex++;
          } while (asicIndex != lastSignature);
        }
      }
      finally
      {
        object obj = certStorage;
        Qe.G(ref obj);
        certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = crlStorage;
        Qe.G(ref obj);
        crlStorage = (SBCRLStorage.TElMemoryCRLStorage)obj;
        obj = ocspStorage;
        Qe.G(ref obj);
        ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)obj;
      }

      // epe ends false after a fresh listing; O() is what sets it again.
      epe = false;
    } //ListSignaturesFast

    /// <summary>
    /// Verifies every record listed by u(). Each CAdES and XAdES signature is validated once
    /// through gcu.Validate. Exceptions from that call are swallowed so that the per-entry checks
    /// still run and record their own status. Each record is then fetched from epm by the running
    /// index and passed to a, j or i.
    /// </summary>
    protected void O()
    {
      epe = true;
      int signatureIndex, last, asicIndex;
      try
      {
        signatureIndex = 0;
        last = gcu.ASiCSignatureCount - 1;
        asicIndex = 0;
        if (asicIndex <= last)
        {
          last++;
          do
          {
            SBASiCContainer.TElASiCSignature asicSignature = gcu.get_ASiCSignatures(asicIndex);
            SBASiCContainer.TElASiCCAdESSignature cadesSignature;
            int lastEntry, entryIndex;
            dta info;
            if (asicSignature is SBASiCContainer.TElASiCCAdESSignature)
            {
              cadesSignature = asicSignature as SBASiCContainer.TElASiCCAdESSignature;
              try
              {
                gcu.Validate((SBASiCContainer.TElASiCSignature)cadesSignature);
              }
              catch (System.Exception)
              {
              }

              lastEntry = cadesSignature.SignatureEntryCount - 1;
              entryIndex = 0;
              if (entryIndex <= lastEntry)
              {
                lastEntry++;
                do
                {
                  info = ((dtQ)(object)epm).W(signatureIndex);
                  a(signatureIndex, info, cadesSignature[entryIndex]);
                  signatureIndex++;
                  entryIndex++;
                } while (entryIndex != lastEntry);
              }
            }
            else if (asicSignature is SBASiCContainer.TElASiCXAdESSignature)
            {
              SBASiCContainer.TElASiCXAdESSignature xadesSignature = asicSignature as SBASiCContainer.TElASiCXAdESSignature;
              try
              {
                gcu.Validate((SBASiCContainer.TElASiCSignature)xadesSignature);
              }
              catch (System.Exception)
              {
              }

              lastEntry = xadesSignature.SignatureEntryCount - 1;
              entryIndex = 0;
              if (entryIndex <= lastEntry)
              {
                lastEntry++;
                do
                {
                  info = ((dtQ)(object)epm).W(signatureIndex);
                  j(signatureIndex, info, xadesSignature[entryIndex]);
                  signatureIndex++;
                  entryIndex++;
                } while (entryIndex != lastEntry);
              }
            }
            else if (asicSignature is SBASiCContainer.TElASiCTimestamp)
            {
              info = ((dtQ)(object)epm).W(signatureIndex);
              SBASiCContainer.TElASiCTimestamp timestamp = asicSignature as SBASiCContainer.TElASiCTimestamp;
              i(signatureIndex, info, timestamp);
              signatureIndex++;
            }

            asicIndex++;
          } while (asicIndex != last);
        }
      }
      finally
      {
        // This runs even when verification throws, so later event output stops going to the last
        // record handled.
        epq = epp;
      }

      // epe stays true only if every record in epm has n_ equal to 0; a single non-zero record
      // clears it. With an empty epm it stays true.
      last = epm.get_Count() - 1;
      asicIndex = 0;
      if (asicIndex <= last)
      {
        last++;
        do
        {
          if (epm.vo(asicIndex).n_ != 0) epe = false;
          asicIndex++;
        } while (asicIndex != last);
      }
    } //VerifyAllSignatures

    /// <summary>
    /// Verifies one record. It repeats the walk of u() to find the ASiC signature and entry that
    /// own the flat index, and validates only that signature. Example: with CAdES entries at 0 and
    /// 1 and a timestamp at 2, index 1 validates the CAdES signature and passes its second entry to
    /// a.
    /// </summary>
    protected void u(int index)
    {
      // Negative and too-large indices go to Qe.X before any walking. The bound is epm's count, so
      // u() must have run first.
      if (index >= 0 ? index >= epm.get_Count() : true) Qe.X(index, "Index out of bounds");
      bool found = false;
      int signatureIndex = 0;
      int last = gcu.ASiCSignatureCount - 1;
      int asicIndex = 0;
      if (asicIndex <= last)
      {
        last++;
        do
        {
          SBASiCContainer.TElASiCSignature asicSignature = gcu.get_ASiCSignatures(asicIndex);
          SBASiCContainer.TElASiCCAdESSignature cadesSignature;
          int lastEntry, entryIndex;
          dta info;
          if (asicSignature is SBASiCContainer.TElASiCCAdESSignature)
          {
            cadesSignature = asicSignature as SBASiCContainer.TElASiCCAdESSignature;
            lastEntry = cadesSignature.SignatureEntryCount - 1;
            entryIndex = 0;
            if (entryIndex <= lastEntry)
            {
              lastEntry++;
              do
              {
                if (signatureIndex == index)
                {
                  found = true;
                  try
                  {
                    gcu.Validate((SBASiCContainer.TElASiCSignature)cadesSignature);
                  }
                  catch (System.Exception)
                  {
                  }

                  info = ((dtQ)(object)epm).W(signatureIndex);
                  a(signatureIndex, info, cadesSignature[entryIndex]);
                  // This break leaves only the entry loop; found then ends the method at the check
                  // further down.
                  break;
                }

                signatureIndex++;
                entryIndex++;
              } while (entryIndex != lastEntry);
            }
          }
          else if (asicSignature is SBASiCContainer.TElASiCXAdESSignature)
          {
            SBASiCContainer.TElASiCXAdESSignature xadesSignature = asicSignature as SBASiCContainer.TElASiCXAdESSignature;
            lastEntry = xadesSignature.SignatureEntryCount - 1;
            entryIndex = 0;
            if (entryIndex <= lastEntry)
            {
              lastEntry++;
              do
              {
                if (signatureIndex == index)
                {
                  found = true;
                  try
                  {
                    gcu.Validate((SBASiCContainer.TElASiCSignature)xadesSignature);
                  }
                  catch (System.Exception)
                  {
                  }

                  info = ((dtQ)(object)epm).W(signatureIndex);
                  j(signatureIndex, info, xadesSignature[entryIndex]);
                  break;
                }

                signatureIndex++;
                entryIndex++;
              } while (entryIndex != lastEntry);
            }
          }
          else if (asicSignature is SBASiCContainer.TElASiCTimestamp)
          {
            if (signatureIndex == index)
            {
              info = ((dtQ)(object)epm).W(signatureIndex);
              SBASiCContainer.TElASiCTimestamp timestamp = asicSignature as SBASiCContainer.TElASiCTimestamp;
              i(signatureIndex, info, timestamp);
              // Here break leaves the outer loop directly, so found is not needed for timestamps.
              break;
            }
            else
              signatureIndex++;
          }

          if (found) return;
          asicIndex++;
        } while (asicIndex != last);
      }
    } //VerifySignature

    /// <summary>
    /// Hands on the byte-built stream (only when no input filename was used), empties the entry
    /// listing, closes gcu, runs the pH hook, then passes gcu to Qe.G. The order matters: pH runs
    /// after Close and before gcu is handed on.
    /// </summary>
    protected void O(bool saved)
    {
      object obj;
      if (SBStrUtils.__Global.StringIsEmpty(emj) && gdf != null)
      {
        obj = gdf;
        Qe.G(ref obj);
        gdf = (System.IO.Stream)obj;
        gdf = null;
      }

      gde.Clear();
      gcu.Close();
      this.pH();
      obj = gcu;
      Qe.G(ref obj);
      gcu = (SBASiCContainer.TElASiCContainer)obj;
    } //CloseContainer

    /// <summary>
    /// JJ calls this in its finally after every close, including a failed one.
    /// </summary>
    protected void k()
    {
      ((vn)this).W();
    } //EndInternalCallback

    /// <summary>
    /// Forwards to the handler object only when emh is set. cancel is a one-element array so that
    /// the handler's choice comes back to R().
    /// </summary>
    protected virtual void k(bool[] cancel)
    {
      if (emh != null) (emh as dtz).FireContainerLoaded(cancel);
    } //FireContainerLoaded

    /// <summary>
    /// Logs the event name through Yn, raises ContainerLoaded, and turns a true cancel flag into
    /// error 1048582 through Qe.y. When that throws inside Jb, Jb's catch closes the container
    /// again.
    /// </summary>
    protected void R()
    {
      Yn("ContainerLoaded", "");
      bool cancel = false;
      bool[] cancelHolder = Qe.vq(cancel);
      k(cancelHolder);
      cancel = Qe.vj(cancelHolder);
      if (cancel) Qe.y(1048582, "Cancelled by the user");
    } //DoContainerLoaded

    /// <summary>
    /// Raises FileExtractionStart with the entry's name, size and modification text. extract and
    /// extractionPath are one-element arrays that the handler may change.
    /// </summary>
    protected virtual void m(string fileName, long fileSize, string modified, bool[] extract, string[] extractionPath)
    {
      if (emh != null) (emh as dtz).FireFileExtractionStart(fileName, fileSize, modified, extract, extractionPath);
    } //FireFileExtractionStart

    /// <summary>
    /// Runs when a certificate validator is prepared: X and eop.L set it up before it validates.
    /// </summary>
    protected virtual void Yx(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
    {
      X(validator);
      eop.L(validator);
    } //FireCertValidatorPrepared

    /// <summary>
    /// Records the validator's result on epq, the record being verified, so a, j and i must set epq
    /// before any validation starts.
    /// </summary>
    protected virtual void w(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
    {
      epq.l(validator, validity, reason);
      eop.O(validator); //UnsubscribeEvents
    } //FireCertValidatorFinished

    /// <summary>
    /// This and e adapt the processor events to the virtual Yx and w, so overriding those two
    /// changes what the events do.
    /// </summary>
    protected void w(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
    {
      this.Yx(validator, certificate);
    } //SBASiCXMLInternal_OnCertValidatorPrepared

    protected void e(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
    {
      this.w(validator, certificate, validity, reason);
    } //SBASiCXMLInternal_OnCertValidatorFinished

    /// <summary>
    /// Extraction-start handler. extract defaults to true, so while gda is set the entry is
    /// extracted unchanged. Otherwise the handler's choice decides the target: a non-empty path,
    /// else emn, else a new MemoryStream that the finish handler copies into emo. If the handler
    /// clears extract, the entry is skipped.
    /// </summary>
    protected void B(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract)
    {
      extract = true;
      if (gda) return;
      // Reset for each entry so that a capture chosen for an earlier entry does not carry over to
      // this one.
      gdb = false;
      string[] pathHolder = Qe.vN(entry.ExtractionPath);
      bool[] extractHolder = Qe.vq(true);
      this.m(entry.FileName, (long)entry.FileSize, Qe.M(entry.FileDateModified), extractHolder, pathHolder);
      string path = Qe.va(pathHolder);
      if (Qe.vj(extractHolder))
        if (!SBStrUtils.__Global.StringIsEmpty(path)) entry.ExtractionPath = path;
        else if (emn != null) entry.ExtractionStream = emn;
        else
        {
          System.IO.Stream stream = new System.IO.MemoryStream();
          entry.ExtractionStream = stream;
          gdb = true;
        }

      else
        extract = false;
    } //SBASiCXMLInternal_OnFileExtractionStart

    /// <summary>
    /// Extraction-finish handler. emo is reset first; when gdb is set, the whole captured stream is
    /// copied into emo from position 0. Example: a 10-byte entry makes emo 10 bytes long, the
    /// stream is rewound, and 10 bytes are read. If several entries are captured in one call, emo
    /// ends up holding the last one.
    /// </summary>
    protected void y(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
    {
      emo = Qe.P(emo, 0);
      System.IO.Stream stream = default(System.IO.Stream);
      if (gda ? false : entry.ExtractionStream is System.IO.Stream)
      {
        try
        {
          stream = entry.ExtractionStream;
          if (gdb)
          {
            emo = Qe.P(emo, (int)stream.Length);
            // Rewound because the stream sits at its end after the entry has been written into it.
            stream.Position = 0L;
            System.IO.Stream source = stream;
            byte[] buffer = emo;
            int offset = 0;
            byte[] lengthSource = emo;
            int count;
            if (lengthSource != null)
              count = lengthSource.Length;
            else
            {
              count = 0;
            }

            source.Read(buffer, offset, count);
          }
        }
        finally
        {
          // The extraction stream is passed to Qe.G after every extraction made while gda is
          // false, unless it is the caller's output stream emn, which later entries still use.
          if (stream != emn)
          {
            object obj = stream;
            Qe.G(ref obj);
            stream = (System.IO.Stream)obj;
          }
        }
      }
    } //SBASiCXMLInternal_OnFileExtractionFinish

    /// <summary>
    /// Deletes the ASiC signature that owns the flat index, together with all of its records. The
    /// walk finds firstIndex, the flat index of that signature's first record, and entryCount.
    /// Example: entries at 4, 5 and 6 with index 5 give firstIndex 4 and entryCount 3, so
    /// RemoveAt(4) runs three times, because each removal shifts the later records left.
    /// </summary>
    protected void R(int index)
    {
      if (index >= 0 ? index >= epm.get_Count() : true) Qe.X(index, "Index out of bounds");
      int firstIndex = 0;
      int entryCount = 0;
      SBASiCContainer.TElASiCSignature asicSignature = null;
      bool found = false;
      int signatureIndex = 0;
      int last = gcu.ASiCSignatureCount - 1;
      int position = 0;
      if (position <= last)
      {
        last++;
        do
        {
          asicSignature = gcu.get_ASiCSignatures(position);
          SBASiCContainer.TElASiCCAdESSignature cadesSignature;
          int lastEntry, entryIndex;
          if (asicSignature is SBASiCContainer.TElASiCCAdESSignature)
          {
            cadesSignature = asicSignature as SBASiCContainer.TElASiCCAdESSignature;
            lastEntry = cadesSignature.SignatureEntryCount - 1;
            entryIndex = 0;
            if (entryIndex <= lastEntry)
            {
              lastEntry++;
              do
              {
                if (entryIndex == 0) firstIndex = signatureIndex;
                if (signatureIndex == index)
                {
                  found = true;
                  entryCount = cadesSignature.SignatureEntryCount;
                  break;
                }

                signatureIndex++;
                entryIndex++;
              } while (entryIndex != lastEntry);
            }
          }
          else if (asicSignature is SBASiCContainer.TElASiCXAdESSignature)
          {
            SBASiCContainer.TElASiCXAdESSignature xadesSignature = asicSignature as SBASiCContainer.TElASiCXAdESSignature;
            lastEntry = xadesSignature.SignatureEntryCount - 1;
            entryIndex = 0;
            if (entryIndex <= lastEntry)
            {
              lastEntry++;
              do
              {
                if (entryIndex == 0) firstIndex = signatureIndex;
                if (signatureIndex == index)
                {
                  found = true;
                  entryCount = xadesSignature.SignatureEntryCount;
                  break;
                }

                signatureIndex++;
                entryIndex++;
              } while (entryIndex != lastEntry);
            }
          }
          else if (asicSignature is SBASiCContainer.TElASiCTimestamp)
          {
            firstIndex = signatureIndex;
            if (signatureIndex == index)
            {
              found = true;
              entryCount = 1;
              break;
            }
            else
              signatureIndex++;
          }

          if (found)
          {
            break;
          }

          position++;
        } while (position != last);
      }

      // found is false only when the index passed the bounds check but no owner was found, meaning
      // epm and the container disagree; that is reported as "Inconsistent state".
      if (found)
      {
        // The manifest is deleted first, while asicSignature still refers to it.
        if (asicSignature.Manifest != null) gcu.DeleteManifest(asicSignature.Manifest, false);
        // The id is read before any record is removed, because removal shifts positions in epm.
        string signatureId = epm.vo(index).pK();
        gcu.DeleteSignature(asicSignature);
        last = entryCount - 1;
        position = 0;
        if (position <= last)
        {
          last++;
          do
          {
            epm.RemoveAt(firstIndex);
            position++;
          } while (position != last);
        }

        // Removes epr items whose Jk() equals the id, or starts with the id followed by the one
        // character vJ.V(). position advances only when nothing is removed, because RemoveAt moves
        // the next item into the current slot. Items that share only a prefix with the id stay.
        position = 0;
        while (true)
        {
          if (position >= epr.get_Count())
          {
            break;
          }

          string itemId = epr.J(position).Jk();
          if (!SBStrUtils.__Global.StringEquals(itemId, signatureId) ? SBStrUtils.__Global.StringStartsWith(itemId, string.Concat(signatureId, new string(vJ.V(), 1))) : true)
            epr.RemoveAt(position);
          else
            position++;
        }
      }
      else
        Qe.y(1048579, "Inconsistent state");
    } //DeleteSignature

    protected override vL vm() => new dtQ();

    public string E() => gcv;

    public void E(string value) => gcv = value;

    public bool Jq() => gcz;

    public void Jq(bool value) => gcz = value;

    public dCw JJ() => gde;

    public dtQ Jx() => (dtQ)(object)epo;

    /// <summary>
    /// Verifies one CAdES entry. It fills the record from the CMS signature, picks the form level,
    /// lets C decide which checks run, validates the signature and optionally the chain, then
    /// checks every timestamp. The processor is passed to Qe.G in finally.
    /// </summary>
    protected void a(int index, dta info, SBASiCContainer.TElASiCCAdESSignatureEntry entry)
    {
      // epq is set first so that validator events fired during this call land on info.
      epq = info;
      info.pD();
      ((vn)this).h();
      SBCMS.TElCMSSignature cms = entry.Signature;
      SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cms);
      try
      {
        processor.TrustedCertificates = K;
        SBX509.TElX509Certificate signingCert = d(cms.Signer);
        if (signingCert != null) V((vp)info, signingCert);
        info.eqb = dda.Ly(cms.DigestAlgorithm);
        info.j = SBStrUtils.__Global.OIDToStr(cms.ContentType);
        info.epy = cms.TimestampCount > 0;
        ((vp)info).v = cms.SigningTime;
        ((vp)info).j = Qe.X();
        int last, itemIndex, lastNotice, noticeIndex;
        // Policy fields are filled only when the signature includes a policy. For a user-notice
        // qualifier, eqg is resized to its notice count and filled. A later qualifier of the same
        // kind overwrites the values of an earlier one, and the same holds for URI qualifiers.
        if (cms.SignaturePolicy.Included)
        {
          ((vp)info).M = SBStrUtils.__Global.OIDToStr(cms.SignaturePolicy.PolicyIdentifier);
          info.eqd = cms.SignaturePolicy.PolicyHash.HashValue;
          info.eqe = dda.Ly(cms.SignaturePolicy.PolicyHash.HashAlgorithm);
          last = cms.SignaturePolicy.QualifierCount - 1;
          itemIndex = 0;
          if (itemIndex <= last)
          {
            last++;
            do
            {
              if (cms.SignaturePolicy[itemIndex].QualifierType == SBCAdES.TSBCAdESSPQualifierType.qtURI)
                info.eqf = cms.SignaturePolicy[itemIndex].URI;
              else if (cms.SignaturePolicy[itemIndex].QualifierType == SBCAdES.TSBCAdESSPQualifierType.qtUserNotice)
              {
                info.eqg = Qe.b(info.eqg, cms.SignaturePolicy[itemIndex].NoticeNumberCount);
                lastNotice = cms.SignaturePolicy[itemIndex].NoticeNumberCount - 1;
                noticeIndex = 0;
                if (noticeIndex <= lastNotice)
                {
                  lastNotice++;
                  do
                  {
                    info.eqg[noticeIndex] = cms.SignaturePolicy[itemIndex][noticeIndex];
                    noticeIndex++;
                  } while (noticeIndex != lastNotice);
                }

                info.eqh = cms.SignaturePolicy[itemIndex].Organization;
                ((vp)info).a = cms.SignaturePolicy[itemIndex].ExplicitText;
              }

              itemIndex++;
            } while (itemIndex != last);
          }
        }

        // Forms are tested from the most complete to the least, and the first true test wins. A
        // signature that passes both a T-level test and a BES-level test gets the T-level code;
        // when no test passes, the code is 0.
        if (processor.IsBaselineLTA(false)) info.ekl = 5;
        else if (processor.IsExtendedA(false)) info.ekl = 28;
        else if (processor.IsBaselineLT(false)) info.ekl = 4;
        else if (processor.IsExtendedXLType2(false)) info.ekl = 27;
        else if (processor.IsExtendedXLType1(false)) info.ekl = 26;
        else if (processor.IsXLType2(false)) info.ekl = 15;
        else if (processor.IsXLType1(false)) info.ekl = 14;
        else if (processor.IsExtendedXType2(false)) info.ekl = 23;
        else if (processor.IsExtendedXType1(false)) info.ekl = 22;
        else if (processor.IsXType2(false)) info.ekl = 12;
        else if (processor.IsXType1(false)) info.ekl = 11;
        else if (processor.IsExtendedC(false)) info.ekl = 20;
        else if (processor.IsC(false)) info.ekl = 9;
        else if (processor.IsBaselineT()) info.ekl = 3;
        else if (processor.IsExtendedT()) info.ekl = 19;
        else if (processor.IsT()) info.ekl = 8;
        else if (processor.IsExtendedEPES()) info.ekl = 18;
        else if (processor.IsEPES()) info.ekl = 7;
        else if (processor.IsBaselineB()) info.ekl = 2;
        else if (processor.IsExtendedBES()) info.ekl = 17;
        else if (processor.IsBES()) info.ekl = 6;
        else info.ekl = 0;
        // Both flags start as true, and C may turn either off. The sixth argument tells C whether
        // a signing certificate was found.
        bool[] verifySignatureHolder = Qe.vq(true);
        bool[] validateChainHolder = Qe.vq(true);
        this.C(index, info.pK(), info.pS(), info.po(), info.pn(), !(signingCert == null), verifySignatureHolder, validateChainHolder);
        bool verifySignature = Qe.vj(verifySignatureHolder);
        bool validateChain = Qe.vj(validateChainHolder);
        SBPKICommon.TSBCMSSignatureValidity validity;
        bool[] cancelHolder;
        // There are three outcomes. With a certificate and verification on, the CMS is validated
        // and the chain optionally after it. With no certificate but verification on, U is set to
        // 3 without validating. With verification off, U is left untouched.
        if (signingCert == null ? false : verifySignature)
        {
          J(0, string.Concat(emi, ".BeforeSignatureValidate.CMSSignature"), (object)cms);
          J(0, string.Concat(emi, ".BeforeSignatureValidate.SignatureProcessor"), (object)processor);
          validity = cms.Validate();
          ((vp)info).U = diC.A(validity);
          cancelHolder = Qe.vq(false);
          v(index, info.pK(), info.pS(), info.po(), info.pn(), ((vp)info).U, cancelHolder);
          if (Qe.vj(cancelHolder)) vJ.L();
          if (validateChain)
          {
            // The chain settings are copied from the instance each time, so changes made between
            // calls take effect. ValidationMoment is set only when eol is not an empty date.
            processor.ForceCompleteChainValidation = enr;
            processor.IgnoreChainValidationErrors = ens;
            processor.PerformRevocationCheck = !(m_ == 0);
            processor.OfflineMode = Ly();
            processor.GracePeriod = eno;
            if (!SBDateUtils.__Global.IsEmptyDateTime(eol)) processor.ValidationMoment = eol;
            ((vn)this).h();
            dfY.q(enf, (SBCustomCertStorage.TElCustomCertStorage)enb, false);
            dfY.b(eni, end, false);
            dfY.a(enl, ene, false);
            processor.TrustedCertificates = K;
            // Subscribed just before Validate so that each prepared and finished validator passes
            // through Yx and w and records its result on epq.
            processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(w);
            processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.e);
            J(0, string.Concat(emi, ".BeforeChainValidate.CMSSignature"), (object)cms);
            J(0, string.Concat(emi, ".BeforeChainValidate.SignatureProcessor"), (object)processor);
            processor.Validate();
            string signerName;
            if (signingCert != null) signerName = signingCert.SubjectRDN.SaveToDNString();
            else signerName = "";
            cancelHolder = Qe.vq(false);
            q(index, info.pK(), signerName, ((vp)info).o, info.pe(), cancelHolder);
            if (Qe.vj(cancelHolder)) vJ.L();
          }
        }
        else if (signingCert != null ? false : verifySignature)
        {
          ((vp)info).U = 3;
          cancelHolder = Qe.vq(false);
          v(index, info.pK(), info.pS(), info.po(), info.pn(), ((vp)info).U, cancelHolder);
          if (Qe.vj(cancelHolder)) vJ.L();
        }

        // Timestamps are processed even when the signature checks were skipped. Validation
        // timestamps use type 0 here, unlike the dda.Lh code used in u().
        last = cms.TimestampCount - 1;
        itemIndex = 0;
        if (itemIndex <= last)
        {
          last++;
          do
          {
            ProcessTimestamp(cms.get_Timestamps(itemIndex), 12, info);
            itemIndex++;
          } while (itemIndex != last);
        }

        last = cms.ContentTimestampCount - 1;
        itemIndex = 0;
        if (itemIndex <= last)
        {
          last++;
          do
          {
            ProcessTimestamp(cms.get_ContentTimestamps(itemIndex), 5, info);
            itemIndex++;
          } while (itemIndex != last);
        }

        last = cms.ValidationTimestampCount - 1;
        itemIndex = 0;
        if (itemIndex <= last)
        {
          last++;
          do
          {
            ProcessTimestamp(cms.get_ValidationTimestamps(itemIndex), 0, info);
            itemIndex++;
          } while (itemIndex != last);
        }
      }
      finally
      {
        object obj = processor;
        Qe.G(ref obj);
        processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
      }
    } //VerifyCMS

    /// <summary>
    /// Verifies one XAdES entry: it finds the signing certificate, lets C decide which checks run,
    /// maps the entry's validity, raises v, then runs either the full XAdES check or only the chain
    /// check.
    /// </summary>
    protected void j(int index, dta info, SBASiCContainer.TElASiCXAdESSignatureEntry entry)
    {
      epq = info;
      info.pD();
      SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)entry.XAdESProcessor;
      if (verifier != null) X(verifier);
      ((vn)this).h();
      if (verifier != null) info.ekl = dsK.gl(verifier.XAdESForm);
      info.eqb = dda.Ly(entry.HashAlgorithm);
      J(0, string.Concat(emi, ".BeforeValidateSignature.XMLVerifier"), (object)entry.Verifier);
      J(0, string.Concat(emi, ".BeforeValidateSignature.XAdESVerifier"), (object)verifier);
      SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
      SBX509.TElX509Certificate signingCert = null;
      // The signing certificate comes from the first X509Data in KeyInfo that yields one: its
      // Certificate, else the head of the first chain in its CertStorage, else item 0 of that
      // storage. The search stops at the first certificate found.
      int lastKey = entry.Verifier.Signature.KeyInfo.Count - 1;
      int keyIndex = 0;
      int lastKnown, knownIndex;
      if (keyIndex <= lastKey)
      {
        lastKey++;
        do
        {
          if (entry.Verifier.Signature.KeyInfo[keyIndex] is SBXMLSec.TElXMLKeyInfoX509Data)
          {
            x509Data = entry.Verifier.Signature.KeyInfo[keyIndex] as SBXMLSec.TElXMLKeyInfoX509Data;
            if (x509Data.Certificate != null) signingCert = x509Data.Certificate;
            else if (x509Data.CertStorage == null ? false : x509Data.CertStorage.Count > 0)
              if (x509Data.CertStorage.ChainCount > 0) signingCert = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
              else signingCert = x509Data.CertStorage[0];
            if (signingCert != null)
            {
              // The certificate is matched against enf to record its position in e and its subject
              // in S. With no match, both keep their earlier values.
              lastKnown = enf.get_Count() - 1;
              knownIndex = 0;
              if (knownIndex <= lastKnown)
              {
                lastKnown++;
                do
                {
                  if (enf.E(knownIndex).fL().SameCertificate(signingCert))
                  {
                    ((vp)info).e = knownIndex;
                    info.S = signingCert.SubjectRDN.SaveToDNString();
                    break;
                  }

                  knownIndex++;
                } while (knownIndex != lastKnown);
              }

              break;
            }
          }

          keyIndex++;
        } while (keyIndex != lastKey);
      }

      V((vp)info, signingCert);
      bool[] verifySignatureHolder = Qe.vq(true);
      bool[] validateChainHolder = Qe.vq(true);
      this.C(index, info.pK(), info.pS(), info.po(), info.pn(), !(signingCert == null), verifySignatureHolder, validateChainHolder);
      bool verifySignature = Qe.vj(verifySignatureHolder);
      bool validateChain = Qe.vj(validateChainHolder);
      // With verification off, U is 3 without a certificate and 1 with one, and the method
      // returns. Chain validation is then skipped as well, even when validateChain is true.
      if (!verifySignature)
      {
        if (signingCert == null)
          ((vp)info).U = 3;
        else
          ((vp)info).U = 1;
        return;
      }

      ((vp)info).U = diC.V(entry.Validity);
      if (verifier != null)
      {
        J(0, string.Concat(emi, ".AfterPrepareVerifier.XAdESVerifier"), (object)verifier);
        // Only an intact signature (U 0) gets h. When vJ.h(info.x) holds, a preliminary O call
        // with both flags false can lower U to 2 before v is raised.
        if (((vp)info).U == 0)
        {
          h(verifier, (vr)info);
          if (!vJ.h(info.x) ? false : !O(verifier, index, (vr)info, false, false)) ((vp)info).U = 2;
        }
      }
      else
        h(verifier, (vr)info);
      bool[] cancelHolder = Qe.vq(false);
      v(index, info.pK(), info.pS(), info.po(), info.pn(), ((vp)info).U, cancelHolder);
      if (Qe.vj(cancelHolder)) vJ.L();
      // For an intact signature: when vJ.h(info.x) holds, O runs with validateChain; otherwise t
      // checks the chain alone, using the CertStorage of the X509Data found in KeyInfo if there
      // was one. Each call sits between h and a W in finally.
      if (((vp)info).U == 0)
        if (vJ.h(info.x))
        {
          J(0, string.Concat(emi, ".BeforeVerifyXAdES.XAdESVerifier"), (object)verifier);
          ((vn)this).h();
          try
          {
            O(verifier, index, (vr)info, validateChain, true);
          }
          finally
          {
            ((vn)this).W();
          }
        }
        else if (validateChain)
        {
          ((vn)this).h();
          try
          {
            if (x509Data != null) t(index, (vr)info, signingCert, x509Data.CertStorage);
            else t(index, (vr)info, signingCert, (SBCustomCertStorage.TElCustomCertStorage)null);
          }
          finally
          {
            ((vn)this).W();
          }
        }
    } //VerifyXAdES

    /// <summary>
    /// Verifies a timestamp record: the form code is fixed at 1, the signer comes from the TSP
    /// info, then the timestamp and its signer's chain are checked as C allows.
    /// </summary>
    protected void i(int index, dta info, SBASiCContainer.TElASiCTimestamp timestamp)
    {
      SBX509.TSBCertificateValidity defaultValidity;
      // Validity starts as cvChainUnvalidated and reason as 0, so these are the values g and b
      // record when no validator call runs.
      defaultValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
      SBX509.TSBCertificateValidity validity = defaultValidity;
      int reason = 0;
      epq = info;
      info.pD();
      ((vn)this).h();
      info.ekl = 1;
      info.eqb = dda.Ly(timestamp.TSPInfo.HashAlgorithm);
      SBX509.TElX509Certificate signerCert = d(timestamp.TSPInfo.GetSignerID());
      bool[] verifySignatureHolder = Qe.vq(true);
      bool[] validateChainHolder = Qe.vq(true);
      this.C(index, info.pK(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), !(signerCert == null), verifySignatureHolder, validateChainHolder);
      bool verifySignature = Qe.vj(verifySignatureHolder);
      bool validateChain = Qe.vj(validateChainHolder);
      SBASiCContainer.TSBASiCSignatureValidity asicValidity;
      bool[] cancelHolder;
      if (verifySignature)
      {
        try
        {
          // An exception from gcu.Validate is recorded as U = 4 instead of propagating.
          asicValidity = gcu.Validate((SBASiCContainer.TElASiCSignature)timestamp);
          ((vp)info).U = diC.V(asicValidity);
        }
        catch (System.Exception)
        {
          ((vp)info).U = 4;
        }

        cancelHolder = Qe.vq(false);
        v(index, info.pK(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), ((vp)info).U, cancelHolder);
        if (Qe.vj(cancelHolder)) vJ.L();
      }

      // When chain validation is off, g is set to 3 and q is not raised.
      if (validateChain)
      {
        SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
        try
        {
          ((vn)this).h();
          X(validator);
          eop.L(validator);
          validator.LookupCRLByNameIfDPNotPresent = true;
          validator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
          J(0, string.Concat(emi, ".BeforeValidateTimestamp.Validator"), (object)validator);
          // If d found no signer, the certificate is looked up in enb, and only when emu is set.
          // If it is still missing, validity keeps its default.
          if (signerCert != null) validator.Validate(signerCert, (SBCustomCertStorage.TElCustomCertStorage)null, enr, timestamp.TSPInfo.Time, ref validity, ref reason);
          else if (emu != null)
          {
            signerCert = timestamp.TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)enb);
            if (signerCert != null) validator.Validate(signerCert, (SBCustomCertStorage.TElCustomCertStorage)null, enr, timestamp.TSPInfo.Time, ref validity, ref reason);
          }

          ((vp)info).g = dda.h(validity);
          ((vp)info).b = dda.V(reason);
          info.epx = validator.InternalLogger.Log.Text;
        }
        finally
        {
          eop.O(validator); //UnsubscribeEvents
          object obj = validator;
          Qe.G(ref obj);
          validator = (SBCertValidator.TElX509CertificateValidator)obj;
        }

        cancelHolder = Qe.vq(false);
        q(index, info.pK(), signerCert != null ? signerCert.SubjectRDN.SaveToDNString() : "", ((vp)info).o, info.pe(), cancelHolder);
        if (Qe.vj(cancelHolder)) vJ.L();
      }
      else
        ((vp)info).g = 3;
    } //VerifyTimestamp

    /// <summary>
    /// Name-based getter: UseUTF8Filenames reads gdc and Overwrite reads gdd, both converted
    /// through vl().vo. Any other name goes to the base class.
    /// </summary>
    protected override string Yi(string name)
    {
      if (Qe.d(name, "UseUTF8Filenames")) return vl().vo(gdc);
      else if (Qe.d(name, "Overwrite")) return vl().vo(gdd);
      else return base.Yi(name);
    } //InternalGet

    /// <summary>
    /// Setter counterpart, converting through vl().V. A changed UseUTF8Filenames affects only
    /// containers that pK creates afterwards.
    /// </summary>
    protected override void q(string name, string value)
    {
      if (Qe.d(name, "UseUTF8Filenames")) gdc = vl().V(value);
      else if (Qe.d(name, "Overwrite")) gdd = vl().V(value);
      else base.q(name, value);
    } //InternalSet

    /// <summary>
    /// The base class runs its own reset first, then this class's per-document state is reset.
    /// </summary>
    protected override void ve()
    {
      base.ve();
      InitAttributes();
    } //InitInstance

    /// <summary>
    /// Y and gde are created only here. gde is created and gets M(true) before InitAttributes,
    /// which calls gde.Clear().
    /// </summary>
    public diY(object owner, object context) : base(owner, context)
    {
      gcu = null;
      gcy = false;
      this.Y = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
      gcw = null;
      gdf = null;
      gde = new dCw();
      gde.M(true);
      InitAttributes();
    }

    /// <summary>
    /// Passes Y, gcw, gde and gcu to Qe.G, then lets the base class finish.
    /// </summary>
    public override void vo()
    {
      object obj = this.Y;
      Qe.G(ref obj);
      this.Y = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
      obj = gcw;
      Qe.G(ref obj);
      gcw = (System.IO.MemoryStream)obj;
      obj = gde;
      Qe.G(ref obj);
      gde = (dCw)obj;
      obj = gcu;
      Qe.G(ref obj);
      gcu = (SBASiCContainer.TElASiCContainer)obj;
      base.vo();
    }

    /// <summary>
    /// Opens the container for editing. The steps are open, list entries, list signatures, verify
    /// if wanted, then raise ContainerLoaded; gcx is set only after all of them succeed.
    /// </summary>
    public void Jb()
    {
      if (gcx) Qe.y(1048579, "The component is already in edit mode");
      System.Exception error;
      // Exceptions of type Qr are rethrown unchanged; any other exception goes to zs.u with
      // "Operation failed".
      try
      {
        try
        {
          emo = Qe.u();
          b();
          M();
          u();
          // Full verification on open runs only when epf is set and at least one record was
          // listed.
          if (!epf ? false : epm.get_Count() > 0) O();
          R();
          gcx = true;
        }
        catch (System.Exception ex)
        {
          error = ex;
          // After any failure the partly opened container is closed before the exception is
          // rethrown, so the next Jb does not hit "already opened".
          O(false); //CloseContainer
          throw;
        }
      }
      catch (Qr)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        error = ex;
        zs.u(error, "Operation failed");
      }
    }

    /// <summary>
    /// Saves if asked, then always closes. The save step uses gcy as update mode and follows the
    /// target order of J(container, bool).
    /// </summary>
    public void JJ(bool save)
    {
      if (gcu == null) Qe.y(1048579, "The document is not opened");
      if (!gcx) Qe.y(1048579, "The component is not in edit mode");
      try
      {
        emo = Qe.u();
        if (save)
        {
          J(0, emi + ".BeforeSign.ASiCContainer", (object)gcu);
          J(gcu, gcy);
        }

        try
        {
          // The close runs even when no save was requested. gcx is cleared and k() is called in
          // finally, even if the close fails.
          O(save);
        }
        finally
        {
          gcx = false;
          k();
        }
      }
      catch (Qr)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        zs.u(ex, "Operation failed");
      }
    }

    /// <summary>
    /// Verifies the single signature whose id matches, through u(int).
    /// </summary>
    public void Jx(string signatureId)
    {
      if (gcu == null) Qe.y(1048579, "The document is not opened");
      try
      {
        int index = epm.vn(vJ.J(signatureId));
        // A negative index from vn goes to vJ.h(). If that returns, u(index) rejects the index
        // with its own bounds check.
        if (index < 0) vJ.h();
        u(index);
      }
      catch (Qr)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        zs.u(ex, "Operation failed");
      }
    }

    /// <summary>
    /// Extracts one file, looked up by its path, through the extraction handlers. A directory or an
    /// unknown path is error 1048583.
    /// </summary>
    public void Jb(string path)
    {
      if (gcu == null) Qe.y(1048579, "The document is not opened");
      try
      {
        gda = false;
        try
        {
          SBArcZip.TElZipArchiveDirectoryEntry entry = gcu.Directory.EntryWithPath(path);
          if (entry != null)
            if (entry.IsDirectory) Qe.y(1048583, "The archive entry is a directory");
            else gcu.Extract(entry, gcv);
          else
            Qe.y(1048583, "The specified file was not found in archive");
        }
        finally
        {
          gda = true;
        }
      }
      catch (Qr)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        zs.u(ex, "Operation failed");
      }
    }

    /// <summary>
    /// Extracts signed files through the extraction handlers. Only the root directory's entries are
    /// visited, not those of subdirectories.
    /// </summary>
    public void Jg(string signatureId)
    {
      if (gcu == null) Qe.y(1048579, "The document is not opened");
      try
      {
        int last, entryIndex;
        SBArcZip.TElZipArchiveDirectoryEntry entry;
        // When Qe.W(signatureId) holds, every root entry that is not a directory and not
        // "mimetype" is extracted. Otherwise only entries whose FileName is found in info.v of
        // that signature's record are extracted.
        if (Qe.W(signatureId))
        {
          gda = false;
          try
          {
            last = gcu.Directory.EntriesCount - 1;
            entryIndex = 0;
            if (entryIndex <= last)
            {
              last++;
              do
              {
                entry = gcu.Directory[entryIndex];
                if (entry.IsDirectory ? false : !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))
                  gcu.Extract(entry, gcv);
                entryIndex++;
              } while (entryIndex != last);
            }
          }
          finally
          {
            gda = true;
          }
        }
        else
        {
          int index = epm.vn(vJ.J(signatureId));
          if (index < 0) vJ.h();
          // Repeats the bounds check, so a negative index that returns from vJ.h() is still
          // rejected before the record is fetched.
          if (index >= 0 ? index >= epm.get_Count() : true) Qe.X(index, "Index out of bounds");
          dta info = Jx().F(index);
          gda = false;
          try
          {
            last = gcu.Directory.EntriesCount - 1;
            entryIndex = 0;
            if (entryIndex <= last)
            {
              last++;
              do
              {
                entry = gcu.Directory[entryIndex];
                if (!entry.IsDirectory && !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && info.v.IndexOf(entry.FileName) >= 0)
                  gcu.Extract(entry, gcv);
                entryIndex++;
              } while (entryIndex != last);
            }
          }
          finally
          {
            gda = true;
          }
        }
      }
      catch (Qr)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        zs.u(ex, "Operation failed");
      }
    }

    /// <summary>
    /// Returns the same record collection as Jx().
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public dtQ Jg()
    {
      return Jx();
    }

    /// <summary>
    /// Every call returns the one shared NM instance.
    /// </summary>
    public override QH.Xe vl() => diY.NM.X;

    /// <summary>
    /// Checks one CMS timestamp as L allows, reports the result through k, and can move the
    /// record's time j earlier.
    /// </summary>
    private void ProcessTimestamp(SBCMS.TElCMSTimestamp timestamp, int timestampType, dta info)
    {
      bool verifySignature = true;
      bool validateChain = true;
      L(timestamp.Info, timestampType, ref verifySignature, ref validateChain);
      if (verifySignature)
      {
        int signatureValidity;
        // Signature validity: when Validate succeeds, diC.A maps the first signer's result.
        // Otherwise it is 2 when Info exists and 4 when it does not.
        if (timestamp.Validate()) signatureValidity = diC.A(timestamp[0].Validate());
        else if (timestamp.Info != null) signatureValidity = 2;
        else signatureValidity = 4;
        SBX509.TElX509Certificate signerCert = timestamp.Info != null ? d(timestamp.Info.GetSignerID()) : null;
        SBX509.TSBCertificateValidity certValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
        int reason = 0;
        // The chain is checked only when validateChain is set and a signer certificate was found.
        // Otherwise reason becomes 32 when there is no signer certificate, and k is called with a
        // null validator.
        if (!validateChain ? false : signerCert != null)
        {
          SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
          try
          {
            eop.L(validator);
            X(validator);
            validator.LookupCRLByNameIfDPNotPresent = true;
            validator.Validate(signerCert, timestamp.Info.Certificates, enr, eol, ref certValidity, ref reason);
            k(timestamp.Info, validator, signatureValidity, certValidity, reason);
            eop.O(validator); //UnsubscribeEvents
          }
          finally
          {
            object obj = validator;
            Qe.G(ref obj);
            validator = (SBCertValidator.TElX509CertificateValidator)obj;
          }
        }

        else
        {
          if (signerCert == null) reason = 32;
          k(timestamp.Info, (SBCertValidator.TElX509CertificateValidator)null, signatureValidity, certValidity, reason);
        }

        // Only a timestamp whose signature checks out, and whose chain is cvOk when the chain was
        // checked, may set j. If Qe.F(j) is false, j keeps the earlier of its stored time and this
        // timestamp's time; otherwise j takes this timestamp's time.
        if (!(timestamp.Info != null && signatureValidity == 0) ? false : validateChain ? certValidity == SBX509.TSBCertificateValidity.cvOk : true)
          if (!Qe.F(((vp)info).j))
          {
            if (SBDateUtils.__Global.DateTimeBefore(timestamp.Info.Time, ((vp)info).j)) ((vp)info).j = timestamp.Info.Time;
          }
          else
            ((vp)info).j = timestamp.Info.Time;
      }
    }

    /// <summary>
    /// Factory for this class: vf reports the type, w builds a new diY for the given owner and
    /// context, and X is the shared instance that vl() returns.
    /// </summary>
    public class NM : vt.XX
    {
      internal static readonly diY.NM X;

      public NM()
      {
      }

      public override System.Type vf() => typeof(diY);

      /// <summary>
      /// The static constructor creates X once, before the first use of NM.
      /// </summary>
      static NM() => X = new diY.NM();

      public override object w(object owner, object context) => new diY(owner, context);

      public override void vr() => base.vr();

      public override void vq() => base.vq();
    }
  }
}
