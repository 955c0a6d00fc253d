/*
 * Builds a cash-letter file as a sequence of length-prefixed fixed-layout records, then can hand
 * that file to the inherited transfer members for upload. Setters and the `ej` settings hook fill
 * a set of string fields and a list of bundles. Each bundle holds its own date, id, record type
 * and check list. `ao` walks that state in a fixed order: file header, cash letter header, then
 * per bundle a header, per-check detail, addenda and image records, and a bundle control. Cash
 * letter and file control trailers close the file, built from running totals and counters that the
 * per-record builders update as they go. Output goes to a file stream when a path is set, or is
 * collected in `outputData` when it is not.
 */
using ibp50j2cs = nsoftware.core.j2cs;
using System;

namespace nsoftware.core {
/// <summary>
/// Extends `ibp50g6`, whose members the upload path in `am` and the `base.ej` fallback rely on.
/// </summary>
internal class ibp50j1 : ibp50g6 {
  /// <summary>
  /// Bundle list; `f(int)` and `an` keep at least one entry in it, and `bundleIndex` selects the
  /// entry that the bundle-level setters and getters act on.
  /// </summary>
  private ibp50j2cs.ibp50s bundles = new ibp50j2cs.ibp50s (); // arraylist

  private ibp50a5 returnNotices = new ibp50a5();

  // header info
  private ibp50ie headerInfo = new ibp50ie();

  // Others...
  private bool includeAddenda; // include addenda indicator
  /// <summary>
  /// Set only when the constructor's first argument is an `ibp50nx`; while null, `eh` and `n`
  /// discard their messages.
  /// </summary>
  private ibp50nx traceOut = null;

  private bool debugTrace = false; // debug trace

  // nonspecified properties
  private int bundleIndex; // bundle index we are currently manipulating
  private int recordType = 0; // recordtype 0 nochecks 1 forvalue 2 imageonly 3 image and data
  private int collectionType = 0;

  private bool testFile = false;
  private bool resendIndicator = false;
  private bool overwrite = true; // overwrite
  private bool overwriteRemote = true; // overwriteremoteindicator
  private bool asciiOutput = false; // ascii output
  private char bofdIndicator = 'Y';
  /// <summary>
  /// Set by `CreateTempFile` so that `am` deletes the generated file after upload.
  /// </summary>
  private bool usingTempFile; // output goes to a temp file

  private ibp50h4 receivability = new ibp50h4(); // receivability
  private ibp50h4 businessDate = new ibp50h4(); // date
  private ibp50h4 destinationRouting = new ibp50h4(); // immediate destination
  private ibp50h4 outputData = new ibp50h4(); // out file contents
  private ibp50h4 originRouting = new ibp50h4(); // origin routing
  private ibp50h4 outputPath = new ibp50h4(); // path
  private ibp50h4 fileIdModifier = new ibp50h4(); // file id
  private ibp50h4 settlementDate = new ibp50h4(); // settlement date
  private ibp50h4 cashLetterId = new ibp50h4(); // cash letter id
  //
  private ibp50h4 fileCreationDate = new ibp50h4(); // file creation date
  private ibp50h4 fileCreationTime = new ibp50h4(); // file creation time
  private ibp50h4 countryCode = new ibp50h4(); // country code
  private ibp50h4 cashLetterCreationDate = new ibp50h4(); // cashletter creation date
  private ibp50h4 cashLetterCreationTime = new ibp50h4(); // cashletter creation time
  //
  private ibp50h4 returnAcceptance = new ibp50h4(); // return acceptance
  private ibp50h4 archiveType = new ibp50h4(); // archtype
  //
  private long totalAmount = 0; // total amount of the file
  private long bundleAmount = 0; // total amount of the bundle
  internal int ajl = 0; // image records in file
  internal int ajm = 0; // image records since last bundlecontrol or header

  // other
  private ibp50j2cs.ibp50q outputStream = null;
  /// <summary>
  /// Padding helper: the three `a` wrappers near the end forward to it, and the control records
  /// call it directly for the amount fields.
  /// </summary>
  internal ibp50ha ajo = new ibp50ha ();

  /// <summary>
  /// Starts from the same defaults as an explicit reset; an `ibp50gv` thrown during that reset is
  /// swallowed, so construction itself does not fail on it.
  /// </summary>
  public ibp50j1 (object A_0, object A_1) : base(A_0, A_1) {
    if (A_0 is ibp50nx) traceOut = (ibp50nx) A_0;

    try {
      an ();
    } catch (ibp50gv) {
    }
  }

  /// <summary>
  /// Routes codes and messages raised by the base class to the trace sink only; the code argument
  /// is dropped.
  /// </summary>
  public override void eh(int code, string message)
  {
    if (traceOut != null) traceOut.a(message);
  }

  public virtual void n(string message)
  {
    if (traceOut != null) traceOut.a(message);
  }

  public void a(ibp50a5 notices) {
    returnNotices = notices; // return notices
  }

  public void a(ibp50ie info) {
    headerInfo = info; // header info
  }

  /// <summary>
  /// Returns null instead of throwing when `bundleIndex` is out of range, so callers must handle a
  /// null list.
  /// </summary>
  public ibp50j2cs.ibp50s u() // arraylist of checks in the current bundle
  {
    try {
      ValidateCurrentIndex ();
    } catch (ibp50gv) {
      return null;
    }
    return CurrentBundle().ahc;
  }

  public ibp50a5 aj() { // return notices
    return returnNotices;
  }

  public ibp50ie ap() { // header info
    return headerInfo;
  }

  /// <summary>
  /// Either throws code -1 or returns 0, so callers that ignore the return value still stop on a
  /// bad index through the exception.
  /// </summary>
  private int ValidateIndex(int index) { // validate index
    if (!(index < 0? false: index < bundles.a())) throw new ibp50gv (-1, "Invalid bundle index.");
    return 0;
  }

  private int ValidateCurrentIndex() { // validate bundleIndex
    return ValidateIndex (bundleIndex);
  }

  /// <summary>
  /// Because the validation throws rather than returning nonzero, a bad `bundleIndex` surfaces here
  /// as an `ibp50gv`, not as a null bundle.
  /// </summary>
  private ibp50ip CurrentBundle() { // return current bundle
    if (ValidateCurrentIndex () != 0) return null;
    return (ibp50ip) bundles.b(bundleIndex);
  }

  /// <summary>
  /// Resizes the bundle list. A count below 1 throws, an equal count does nothing, a smaller count
  /// goes to `bundles.a(count)`, and a larger count appends fresh bundles. Example: with 1 bundle
  /// and count 3, the loop runs for i = 1 and 2 and adds two new bundles.
  /// </summary>
  public int f(int count)
  {
    int result = 0;

    bool valid = count > 0;
    if (!valid) // if < 1
      throw new ibp50gv (-1, "You must have at least one bundle within the Cash Letter.");

    // Equal sizes leave existing bundles and their checks untouched.
    valid = !(count == bundles.a());
    if (!valid) return 0;

    valid = count >= bundles.a();
    if (!valid) {
      bundles.a(count);
      return 0;
    }

    int i;
    // The loop starts at the current size, so bundles already present are kept.
    for (i = bundles.a (); i < count; i++) {
      ibp50ip bundle = new ibp50ip();
      bundles.b(bundle);
    } // end for i

    return result;
  }

  /// <summary>
  /// The index is checked before it is stored, so a rejected value leaves `bundleIndex` unchanged.
  /// </summary>
  public int h(int index)
  {
    int result = 0;

    ValidateIndex(index);
    bundleIndex = index;

    return result;
  }

  public int @as()
  {
    return bundleIndex;
  }

  public int w()
  {
    return bundles.a();
  }

  public int h(string value)
  {
    int result = businessDate.a(value);
    return result;
  }

  /// <summary>
  /// Writes the current bundle's `d` field, which `BuildBundleHeaderRecord` and the image data
  /// records emit as the bundle record type.
  /// </summary>
  public int g(string value)
  {
    int result = 0;

    ValidateCurrentIndex ();
    CurrentBundle().d.a(value);

    return result;
  }

  public int i(string value) {
    int result = destinationRouting.a(value);

    return result;
  }

  public int e(string value) {
    int result = originRouting.a(value);

    return result;
  }

  public int d(string value) {
    int result = outputPath.a(value);

    return result;
  }

  public int m(string value) {
    int result = 0;

    ValidateCurrentIndex ();
    CurrentBundle().e.a(value);

    return result;
  }

  public int f(string value) {
    int result = settlementDate.a(value);

    return result;
  }

  public int g(int value) {
    recordType = value;

    return 0;
  }

  public int l(string value) {
    int result = receivability.a(value);

    return result;
  }

  /// <summary>
  /// Only 1, 2, 3 and 20 are accepted. Value 20 makes `ao` skip detail records and
  /// `BuildFileControlRecord` omit them from the record count.
  /// </summary>
  public int i(int value) {
    switch (value) {
    case 1:
    case 2:
    case 3:
    case 20:
      break;
    default:
      throw new ibp50gv (-1, "Invalid value for CollectionType.");
    } // end switch

    collectionType = value;

    return 0;
  }

  public int j(string value) {
    int result = cashLetterId.a(value);

    return result;
  }

  public string ad() {
    return businessDate.a();
  }

  /// <summary>
  /// Returns `ibp50h5.d` instead of throwing when no valid bundle is selected; `y` does the same
  /// for the bundle's `e` field.
  /// </summary>
  public string al() {
    try {
      ValidateCurrentIndex ();
    } catch (ibp50gv) {
      return ibp50h5.d;
    }
    return CurrentBundle().d.a();
  }

  public string y() {
    try {
      ValidateCurrentIndex ();
    } catch (ibp50gv) {
      return ibp50h5.d;
    }
    return CurrentBundle().e.a();
  }

  public string ar() {
    return destinationRouting.a();
  }

  public string x() {
    return originRouting.a();
  }

  public string aa() {
    return outputPath.a();
  }

  public string aq() {
    return settlementDate.a();
  }

  public int ai() {
    return recordType;
  }

  public string v() {
    return receivability.a();
  }

  public int ab() {
    return collectionType;
  }

  public string ah() {
    return cashLetterId.a();
  }

  public string ae() {
    return returnNotices.a();
  }

  public string at() {
    return returnNotices.b();
  }

  public string ak() {
    return returnNotices.c();
  }

  public string ac() {
    return returnNotices.d();
  }

  public byte [] ag() {
    return outputData.c();
  }

  /// <summary>
  /// Resets every property to its default. The return notices, bundle list and header info are
  /// replaced with new objects rather than edited, so objects handed in earlier through the `a`
  /// setters are no longer referenced.
  /// </summary>
  public int an()
  {
    // return notices
    returnNotices = new ibp50a5();

    // bundles
    bundles = new ibp50j2cs.ibp50s ();

    // cash letter header info
    headerInfo = new ibp50ie();

    bundles.Clear();
    // Recreates exactly one bundle and selects it, which keeps the bundle-level setters usable
    // right after a reset.
    f (1);
    bundleIndex = 0;

    // `countryCode`, `fileIdModifier`, `returnAcceptance` and `archiveType` receive fixed defaults
    // instead of being cleared, because the record builders emit them as padded fields.
    countryCode.a ("US");
    testFile = false;
    resendIndicator = false;
    fileIdModifier.a ("0");
    returnAcceptance.a ("0");
    archiveType.a (" ");
    returnNotices.e ();

    totalAmount = 0;
    ajl = 0;
    ajm = 0;
    overwrite = true;
    overwriteRemote = true;

    recordType = 0;
    collectionType = 0;

    receivability.b ();
    businessDate.b ();
    destinationRouting.b ();
    originRouting.b ();
    outputData.b ();
    outputPath.b ();
    settlementDate.b ();
    cashLetterId.b ();
    fileCreationDate.b ();
    fileCreationTime.b ();
    cashLetterCreationDate.b ();
    cashLetterCreationTime.b ();

    asciiOutput = false;
    debugTrace = false;
    bofdIndicator = 'Y';
    includeAddenda = true;

    return 0;
  }

  // Build the file
  public int ao()
  {
    // Writes the whole file in record order; the trailers rely on the counters and totals that the
    // earlier builders accumulate, so the steps cannot be reordered.
    int result = 0;

      if (debugTrace) // debug trace
	n ("do_BuildFile.");

      BeginTrace ();
      try {
      // Opens the target stream, or clears `outputData` when no path is set; `CloseFile` in the
      // finally block runs even if a later builder throws, so the stream is released on failure.
      OpenFile();
      BuildFileHeaderRecord();
      BuildCashLetterHeaderRecord();

      // build all the checks/bundles...
      for (int bundleNo = 0; bundleNo < bundles.a(); bundleNo ++) {
	ibp50ip bundle = (ibp50ip) bundles.b(bundleNo); // get bundle

	// The bundle header resets `ajm` and `bundleAmount`, so the detail and image records that
	// follow are totalled per bundle.
	BuildBundleHeaderRecord (bundleNo);

	// interpret null checks as zero custom fields at bundle level
	if (bundle.ahc == null)
	  bundle.ahc = new ibp50j2cs.ibp50s ();

	// check for no checks in cash letter/bundle
	if (ab() != 20) {
	  // For every collection type except 20, an empty bundle stops the build with code -1 after
	  // its header has already been written.
	  if (bundle.ahc.a () == 0)
	    throw new ibp50gv (-1, "The CollectionType indicates check detail records are contained in the file, but no Checks are present.");

	  // Every image file name in the bundle is checked before any detail record is written, so a
	  // missing file fails the bundle up front rather than partway through.
	  CheckImageFiles (bundleNo);

	  for (int checkNo = 0; checkNo < bundle.ahc.a (); checkNo ++) {
	    ibp50n8 check = (ibp50n8) bundle.ahc.b(checkNo);
	    // A null entry in the check list stops the build; the message gives its position within
	    // the bundle.
	    if (check == null) {
	      ibp50h4 message = new ibp50h4 ();
	      message.a ("Check at index "); message.b (checkNo); message.d (" is null.");
	      throw new ibp50gv (-1, message.a ());
	    }

	    BuildDetailRecord (check);

	    if (includeAddenda) {
	      BuildAddendaARecord (check);
	    } // if (includeAddenda)

	    // build image view records
	    BuildImageViewDetailRecord (check, 0);
	    // Front (side 0) then back (side 1); each builder returns early without writing when that
	    // side has no image, so a check can produce zero, one or two pairs of image records.
	    BuildImageViewDataRecord (check, 0, bundle.d.a ());
	    BuildImageViewDetailRecord (check, 1);
	    BuildImageViewDataRecord (check, 1, bundle.d.a ());
	  } // end for checks

	} else {
	  // With collection type 20, any checks present are reported through `eg` and skipped, and the
	  // build continues.
	  if (bundle.ahc.a () > 0)
	    eg(-1, "The CollectionType indicates check detail records should not be contained in the file. The Checks in the collection were ignored.");
	}

	// Uses the `ajm` and `bundleAmount` values built up by this bundle's records, then zeroes
	// them.
	BuildBundleControlRecord (bundleNo);
      } // end for bundles

      // Trailers come last because they report totals (`totalAmount`, `ajl`) gathered across all
      // bundles.
      BuildCashLetterControlRecord ();
      BuildFileControlRecord ();
      // endfile
      } finally {
        CloseFile();
      }

    return result;
  }

  /// <summary>
  /// Substitutes a generated temporary file when `outputPath` is empty or is neither of the two
  /// separator tests passes. Overwrite is forced on because the temp file already exists by the
  /// time `OpenFile` checks it.
  /// </summary>
  private int CreateTempFile()
  {
    int result = 0;
    string tempName;

    if (debugTrace) // debug trace
      n ("CreateTempFile.");

    usingTempFile = false;

    if (outputPath.d () == 0 || (!outputPath.c ("\\") && !outputPath.c ("/"))) {
      overwrite = true; // overwrite temp file always
      usingTempFile = true;

      tempName = null; // set to no tmp file
      // `tempName` comes from the `ibp50f` returned by `ibp50f.a("")` and replaces the caller's
      // path in `outputPath`.
      ibp50j2cs.ibp50f tempFile = ibp50j2cs.ibp50f.a ("");

      tempName = tempFile.e ();
      outputPath.a (tempName);
    }

    return result;
  } // end CreateTempFile

  // build the file and upload it
  public int am()
  {
    int result = 0;

    try {
    // Must run before `ao` so that the build writes to a real file that the transfer steps can
    // then send.
    CreateTempFile();

    q (headerInfo.c ());
    s (headerInfo.g ());

    ba (headerInfo.f ());

    y (headerInfo.h ());
    d6 (headerInfo.d ());

    // The file is fully built and closed before any transfer member is called.
    ao();

    f (true);
    a5();

    j (2);
    z (aa());
    r (headerInfo.e ());
    p (headerInfo.b ());

    // Stops with code 8, naming the file given by `a3()`, when `a4()` is true and
    // OverwriteRemoteFile is false; `a2` and `a1` then never run.
    if (a4() && !overwriteRemote) {
      ibp50h4 message = new ibp50h4();
      message.a ("File \"");
      message.d(a3 ());
      message.d ("\" exists on the server, and OverwriteRemoteFile is set to false.");
      throw new ibp50gv(8, message.a());
    }

    a2();
    a1();

    f(false);

    // The generated temp file is deleted only on the success path; if a transfer step throws, it
    // stays on disk.
    if (usingTempFile)
      RemoveTempFile (aa());

    // Clears the path so that a temp name chosen by this call does not carry over into the next
    // build.
    d ("");

    } finally {
      // Repeats `f(false)` so that it also runs when any step above throws.
      f(false);
    }

    return result;
  }

  private bool RemoveTempFile(string fileName) // remove tmp file
  {
    // Builds the file object from the current `outputPath`, not from `fileName`; returns true when
    // `file.f()` is false, otherwise the result of `file.h()`.
    ibp50j2cs.ibp50f file = new ibp50j2cs.ibp50f (aa ());
    if (file.f ()) {
      return file.h ();
    }
    return true;
  }

  // start debug trace
  private int BeginTrace()
  {
    return 0;
  }

  // header record
  private int BuildFileHeaderRecord()
  {
    if (debugTrace)
      n ("BuildFileHeaderRecord");

    int result = 0;

    ibp50h4 record = new ibp50h4();

    // Resets the file-wide image counters and total before any detail record adds to them; this
    // header is the first record `ao` writes.
    ajl = 0; // record counts
    ajm = 0;

    totalAmount = 0; // total amount of the file
    ajm = 0;

    record.a ("01");
    record.d ("03");
    record.b (testFile? 'T': 'P'); // test indicator
    // Each field helper call takes a value, a width and a pad character; the widths here (9, 9,
    // 18, 18, 1, 2) fix the column layout of the record.
    a(record, x (), 9, ' ', 1); // origin rout
    a(record, at (), 9, ' ', 1); // dest rout
    AppendDate(record, fileCreationDate); // file creation date
    AppendTime(record, fileCreationTime); // file creation time
    record.b (resendIndicator? 'Y': 'N'); // resend indi
    //
    a(record, ar (), 18, ' ', 1); // immediate destination
    a(record, ae (), 18, ' ', 1); // immediate origin
    a(record, fileIdModifier.a (), 1, ' ', 1); // file id modifier
    a(record, countryCode.a (), 2, ' ', 1); // country code
    // Four blanks, then one more, fill out the fixed record length.
    record.a (4, ' ');
    record.b (' ');
    WriteRecord (record);

    return result;
  }

  // cash letter header info
  private int BuildCashLetterHeaderRecord()
  {
    if (debugTrace)
      n ("BuildCashLetterHeaderRecord.");

    ibp50h4 record = new ibp50h4();
    int result = 0;

    record.a ("10"); // type
    a(record, ab (), 2); // cash letter type
    a(record, x (), 9, ' ', 1); // origin rout
    a(record, at (), 9, ' ', 1); // dest rout
    AppendDate(record, ad ());
    AppendDate(record, cashLetterCreationDate); // cash letter creation date
    AppendTime(record, cashLetterCreationTime); // cash letter creation time

    // Maps `recordType` to a single letter: 0 becomes N, 1 becomes E, 2 becomes I, 3 becomes F,
    // and any other value becomes N.
    switch (ai()) {
    case 0:
      result = record.b ('N'); // recordtype for cashletterheader
      break;
    case 1:
      result = record.b ('E'); // recordtype for cashletterheader
      break;
    case 2:
      result = record.b ('I'); // recordtype for cashletterheader
      break;
    case 3:
      result = record.b ('F'); // recordtype for cashletterheader
      break;
    default:
      result = record.b ('N'); // recordtype for cashletterheader
      break;
    } // end switch

    // This field is filled from `receivability` through `v()`, while the `returnAcceptance` field
    // is written only in detail records.
    a(record, v (), 1, ' ', 1); // return acceptance
    a(record, ah (), 8, ' ', 1); // cashletter id
    a(record, ak (), 14, ' ', 1); // origin aba
    a(record, ac (), 10, ' ', 1); // orig contact name
    record.b (' ');
    record.d ("  ");
    record.b (' ');
    WriteRecord(record);

    return result;
  }

  // bundle header
  private int BuildBundleHeaderRecord(int index)
  {
    if (debugTrace)
      n ("BuildBundleHeaderRecord.");

    int result = 0;
    ibp50h4 record = new ibp50h4();

    // Starts this bundle's image count and amount from zero, regardless of what the previous
    // bundle control left behind.
    ajm = 0;
    bundleAmount = 0;

    ibp50ip bundle = (ibp50ip) bundles.b(index);
    if (bundle == null)
      throw new ibp50gv(508, "Error indexing bundles when building bundle header record.");

    record.a ("20");
    a(record, ab (), 2); // cash letter type
    a(record, x (), 9, ' ', 1);
    a(record, at (), 9, ' ', 1);
    AppendDate(record, ad ());

    AppendDate(record, bundle.b); // date

    // Chooses the bundle id field. An explicit bundle id wins; otherwise a lone bundle at index 0
    // reuses the cash letter id; otherwise the zero-based index is used. Example: three bundles
    // with no ids get 0, 1 and 2.
    if (bundle.c.d () > 0) // bundle id
      result = a(record, bundle.c.a (), 10, ' ', 1);
    else if (index == 0 && bundles.a () == 1) // cash letter id
      result = a(record, ah (), 10, ' ', 1);
    else // use sequence number
      result = a(record, index, 10, ' ', 1);

    // The sequence field is the zero-based index in 4 digits, so the first bundle is sequence 0.
    a(record, index, 4); // seq within cashletter
    a(record, bundle.d.a (), 2, ' ', 1); //  recordtype
    a(record, bundle.e.a (), 9, ' ', 1);
    record.a (5, ' ');
    record.a (12, ' ');
    WriteRecord (record);

    return result;
  }

  // detail record
  private int BuildDetailRecord(ibp50n8 check)
  {
    if (debugTrace)
      n ("BuildDetailRecord.");

    int result = 0;
    ibp50h4 record = new ibp50h4();

    // Amount is padded to 10 with '0' in mode 2, while the text fields use ' ' in mode 1.
    record.a ("25");
    a(record, check.e (), 15, ' ', 1); // itemsq
    a(record, check.q (), 1, ' ', 1); // external procinfo
    a(record, check.j (), 9, ' ', 1); // paybank
    a(record, check.v (), 20, ' ', 1); // account
    a(record, check.o (), 10, '0', 2); // amount
    a(record, check.h (), 15, ' ', 1); // aux on us
    a(record, v (), 1, ' ', 1); // rettype
    a(record, returnAcceptance.a (), 1, ' ', 1); // ext rettype
    record.b ('1'); // truncind
    record.b (bofdIndicator); // forcepostind
    // The addenda count is written as 1 or 0, matching whether `ao` calls `BuildAddendaARecord`
    // for each check.
    a(record, includeAddenda? 1: 0, 2); // numaddfoll
    record.b ('0'); // unused
    a(record, archiveType.a (), 1, ' ', 1); // archivetype

    WriteRecord (record);

    // The same converted amount feeds both the file-wide and the bundle totals, so the bundle
    // totals sum to `totalAmount` within one build.
    totalAmount += bh(check.o ());
    bundleAmount += bh(check.o ());

    return result;
  }

  // addenda A
  private int BuildAddendaARecord(ibp50n8 check)
  {
    if (debugTrace)
      n ("BuildAddendaARecord.");

    int result = 0;
    ibp50h4 record = new ibp50h4();

    // Written only when `includeAddenda` is true; `BuildFileControlRecord` counts one such record
    // per check under the same flag.
    record.a ("26");
    record.b ('0');
    a(record, check.s (), 9, ' ', 1); // passthru rt n
    AppendDate(record, ad ());
    a(record, check.h (), 15, ' ', 1); // returnlocationid n
    a(record, check.ab (), 18, ' ', 1); // bankaddress - n
    a(record, check.c (), 5, ' ', 1); // bankcode n
    a(record, check.u (), 15, ' ', 1); // bankname n
    // The boolean from `check.m()` becomes a Y/N flag; the following two fields are copied as
    // one-character strings.
    record.b (check.m ()? 'Y': 'N'); // passthru carassesind n
    a(record, check.w (), 1, ' ', 1); // truncindicator
    a(record, check.x (), 1, ' ', 1); // extractindi
    record.b (' ');
    record.d ("   ");
    WriteRecord (record);

    return result;
  }

  // image view detail rec
  private int BuildImageViewDetailRecord(ibp50n8 check, int side)
  {

    if (debugTrace)
      n ("BuildImageViewDetailRecord.");

    int result = 0;
    ibp50h4 record = new ibp50h4();

    string imageFile;

    string imageDate;
    int imageLength = 0;

    // Side 0 reads the front-image fields of the check and side 1 the back-image fields; `side` is
    // also written into the record as a one-digit field.
    if (side == 0) {
      imageDate = check.k ();
      imageLength = check.i ();
      imageFile = check.f ();
    } else {
      imageDate = check.g ();
      imageLength = check.aa ();
      imageFile = check.a ();
    }

    // A stored length of 0 falls back to the size of the named image file; `GetImageFileSize`
    // returns 0 when that file is missing.
    if (imageLength == 0)
      imageLength = GetImageFileSize(imageFile);

    // With neither a stored length nor a readable file, no image view detail record is written for
    // this side.
    if (imageLength == 0)
      return 0;

    String creatorRouting;

    creatorRouting = check.t ();
    // An empty creator routing from the check is replaced by the cash letter's `at()` value.
    if (bm(creatorRouting) == 0)
      creatorRouting = at ();

    record.a ("50");
    record.b ('1');
    a(record, creatorRouting, 9, ' ', 1);
    AppendDate(record, imageDate);
    a(record, check.z (), 2);
    a(record, check.r (), 2);
    // The length occupies 7 digits, so images of 10,000,000 bytes or more do not fit this field.
    a(record, imageLength, 7);
    a(record, side, 1);
    record.d ("00");
    record.b ('0');
    record.d ("  ");
    record.a (5, ' ');
    record.a (7, '0');
    record.a (7, '0');
    // `check.p()` true writes '0' and false writes '1'.
    record.b (check.p ()? '0': '1');
    record.a (8, ' ');
    record.a (15, ' ');
    WriteRecord (record);

    return result;
  }

  // images
  private int BuildImageViewDataRecord(ibp50n8 check, int side, string bundleRecordType)
  {
    if (debugTrace)
      n ("BuildImageViewDataRecord");

    int result = 0;
    ibp50h4 record = new ibp50h4();

    string referenceKey = ibp50h5.d;
    int imageLength = 0;
    byte [] imageData = null;
    string imageFile = ibp50h5.d;

    // Picks the same side's fields as the detail builder, plus the inline image bytes and a
    // reference key.
    if (side == 0) {
      imageLength = check.i ();
      imageFile = check.f ();
      imageData = check.y ();
      referenceKey = check.l ();
    } else {
      imageLength = check.aa ();
      imageFile = check.a ();
      imageData = check.n ();
      referenceKey = check.d ();
    }
    // Skips the record when there is neither a stored length nor a file name. A nonzero stored
    // length uses the check's inline bytes even if a file name is also set.
    if (imageLength == 0 && bm(imageFile) == 0)
    return 0;

    ibp50h4 imageBuffer = new ibp50h4();
    // Only a zero stored length triggers reading the file, and the length then comes from the
    // loaded buffer.
    if (imageLength == 0) { // front or back image, we need to read the file here
      LoadImageFile(imageBuffer, imageFile);
      imageLength = imageBuffer.d ();
      imageData = imageBuffer.c ();
    }

    // place image view data record
    ajl ++;
    // `ajl` counts image data records for the file and `ajm` those since the last bundle header;
    // the trailers and the bundle control use them.
    ajm ++;

    record.a ("52");
    a(record, at (), 9, ' ', 1);
    AppendDate(record, ad ());
    a(record, bundleRecordType, 2, ' ', 1);
    a(record, check.h (), 15, ' ', 1);
    record.a (16, ' ');
    record.a (16, ' ');
    record.a (16, ' ');
    record.b ('0');
    record.a (4, ' ');
    record.a (4, ' ');
    record.a (4, ' ');
    record.a (4, ' ');
    // The key length is written as 4 digits in front of the key itself, so the record length
    // varies with the key.
    a(record, bm(referenceKey), 4);
    record.d(referenceKey);
    record.a (5, '0');
    a(record, imageLength, 7);
    // The image bytes follow the record text inside the same length-prefixed block and skip the
    // character conversion in `WriteRecord`.
    WriteRecord(record, imageData, imageLength);

    return result;
  }

  // bundle control
  private int BuildBundleControlRecord(int index)
  {
    if (debugTrace)
      n ("BuildBundleControlRecord");

    int result = 0;
    ibp50h4 record = new ibp50h4();

    ibp50ip bundle = (ibp50ip) bundles.b(index);
    if (bundle == null)
      throw new ibp50gv(508, "Error indexing bundles when building bundle control record.");

    // Record type 0 with images written in this bundle is reported through `eg` and does not stop
    // the build.
    if (ai() == 0 && ajm > 0)
      eg(-1, "RecordType indicates no check images are to be present in the file, but one or more images were encountered in the Checks collection.");

    record.a ("70");
    // The item count is the bundle's list size, not the number of detail records actually written.
    a(record, bundle.ahc.a (), 4);
    // The bundle amount is written twice, in two 12-wide fields.
    ajo.a(record, bundleAmount, 12);
    ajo.a(record, bundleAmount, 12);
    a(record, ajm, 5);
    record.a (20, ' ');
    record.a (25, ' ');
    WriteRecord (record);

    // Zeroed after writing so that the next bundle, or a later build, starts its per-bundle
    // figures clean.
    ajm = 0; // record counts
    bundleAmount = 0; // total amount of the bundle

    return result;
  }

  // cash letter control
  private int BuildCashLetterControlRecord()
  {
    if (debugTrace)
      n ("BuildCashLetterControlRecord.");

    int result = 0;
    ibp50h4 record = new ibp50h4();
    int itemCount = 0;
    int i = 0;

    // The item count sums every bundle's check list, including bundles whose checks were skipped
    // under collection type 20.
    for (i = 0; i < bundles.a(); i ++)
      itemCount += ((ibp50ip) bundles.b(i)).ahc.a ();

    record.a ("90");
    a(record, bundles.a (), 6);
    a(record, itemCount, 8);
    // Uses the total accumulated by `BuildDetailRecord`, padded to 14; `ajl` follows as the image
    // count.
    ajo.a(record, totalAmount, 14);
    a(record, ajl, 9);
    a(record, ae (), 18, ' ', 1);
    AppendDate(record, aq ());
    record.a (15, ' ');
    WriteRecord (record);

    return result;
  }

  // file control
  private int BuildFileControlRecord()
  {
    if (debugTrace)
      n ("BuildFileControlRecord.");

    int result = 0;
    ibp50h4 record = new ibp50h4();
    int recordCount = 0, itemCount = 0;

    // Record count example: 2 bundles of 3 checks each, addenda on, and 12 image data records give
    // 4 + 2×2 + 2×(2×3) + 2×12 = 44.
    recordCount += 2 * 2; // file and cash letter header and control records
    recordCount += 2 * bundles.a(); // bundle header and control records

    for (int i = 0; i < bundles.a(); i ++) {
      ibp50ip bundle = (ibp50ip) bundles.b(i);

      if (includeAddenda) {
	// Per check, one detail record plus one addenda record when addenda are on, or the detail
	// record alone when they are off; collection type 20 adds nothing.
	recordCount += ab() == 20 ? 0 : 2 * bundle.ahc.a ();
      } else
	recordCount += ab() == 20 ? 0 : bundle.ahc.a ();
      itemCount += bundle.ahc.a ();
    } // end for bundles

    // Each counted image data record is taken to have one image view detail record, hence the
    // factor of two.
    recordCount += 2 * ajl; // image view detail and data records

    record.a ("99");
    // The cash letter count is written as a fixed value of 1, which matches the single cash letter
    // `ao` emits.
    record.d ("000001");
    a(record, recordCount, 8);
    a(record, itemCount, 8);
    ajo.a(record, totalAmount, 16);
    a(record, ak (), 14, ' ', 1); // file origin aba
    a(record, ac (), 10, ' ', 1); // cash letter origin contact name
    record.a (16, ' ');

    WriteRecord (record);

    return result;
  }

  private int OpenFile()
  {
    ibp50j2cs.ibp50f file;

    if (debugTrace)
      n ("OpenFile.");

    // With no path (the same `bm` test that `WriteRecord` uses), output is collected in memory and
    // no stream is opened.
    if (bm(aa()) == 0) {
      outputData.b ();
      return 0;
    }

    file = new ibp50j2cs.ibp50f (aa ());

    // Check overwrite flag
    if (!overwrite && file.f())
    {
      // Code 8 is the same code the remote existence check in `am` uses.
      throw new ibp50gv(8, "File \"" + aa() + "\" exists and Overwrite is set to false.");
    }

    // Create file if it doesn't exist
    if (!file.f())
    {
      // The target is created first when `file.f()` is false, so that a create failure (code 3)
      // can be told apart from an open failure (code 4).
      try
      {
        file.d();
      }
      catch(System.IO.IOException)
      {
        throw new ibp50gv(3, "Cannot create file \"" + aa() + "\".");
      }
    }

    try
    {
      outputStream = new ibp50j2cs.ibp50q(file);
    }
    catch (System.IO.IOException) {
      // On an open failure, whether the file exists decides between "cannot open" (code 4) and
      // "cannot create" (code 3).
      if (file.f())
      {
        throw new ibp50gv(4, "Cannot open file \"" + aa() + "\".");
      }
      else
      {
        throw new ibp50gv(3, "Cannot create file \"" + aa() + "\".");
      }
    }

    return 0;
  }

  private int CheckImageFiles(int index)
  {
    if (debugTrace)
      n ("CheckImageFiles.");

    ibp50j2cs.ibp50f file;
    ibp50ip bundle = (ibp50ip) bundles.b(index);
    if (bundle == null)
      throw new ibp50gv(508, "Error indexing bundles when building bundle header record.");
    int i;

    // Both file names are read for every check, and only non-empty names are checked. The first
    // bundle's messages leave out the bundle number.
    for (i = 0; i < bundle.ahc.a (); i ++) {
      ibp50n8 check = (ibp50n8) bundle.ahc.b(i);

      String frontFile = check.f ();
      String backFile = check.a ();

      if (frontFile.Length > 0) {
	file = new ibp50j2cs.ibp50f(frontFile);
	if (!file.f ()) {
	  if (index == 0) // first bundle or...
	    throw new ibp50gv(4, "FrontImageFilename specified at index " + i + " does not exist.");
	  else
	    throw new ibp50gv(4, "FrontImageFilename specified at index " + i + " in bundle " + index + " does not exist.");
	}
      }

      if (backFile.Length > 0) {
	file = new ibp50j2cs.ibp50f(backFile);
	if (!file.f ()) {
	  if (index == 0) // first bundle or...
	    throw new ibp50gv(4, "BackImageFilename specified at index " + i + " does not exist.");
	  else
	    throw new ibp50gv(4, "BackImageFilename specified at index " + i + " in bundle " + index + " does not exist.");
	}
      }

    } // end for i

    return 0;
  }

  private int GetImageFileSize(string fileName)
  {
    if (debugTrace)
      n ("GetImageFileSize.");

    ibp50j2cs.ibp50f file = new ibp50j2cs.ibp50f(fileName);
    // A missing file reports size 0, which makes the caller skip the image record instead of
    // failing.
    if (!file.f ()) return 0;

    // The size is cast to `int`, so values beyond `int` range do not convert cleanly.
    return (int) file.a ();
  }

  private int LoadImageFile(ibp50h4 buffer, string fileName)
  {
    if (debugTrace)
      n ("LoadImageFile.");

    try{
      ibp50j2cs.ibp50f file = new ibp50j2cs.ibp50f (fileName);
      ibp50j2cs.ibp50d input = new ibp50j2cs.ibp50d (file);
      // Sizes the buffer from the file length and reads it through `input.aw` before `input.c5`.
      byte[] data = new byte[(int) file.a()];
      input.aw(data);
      input.c5 ();

      buffer.a(data);
    } catch(System.Exception) {
      // Any failure while reading the image is rethrown as code 4 with the file name.
      throw new ibp50gv(4, "Internal error opening image file \"" + fileName + "\".");
    }

    return 0;
  }

  private int CloseFile()
  {
    if (debugTrace)
      n ("CloseFile.");

    try
    {
      // Does nothing when no stream was opened, such as in memory mode or after an earlier close.
      if (outputStream == null)
	return 0;
      // An `IOException` during close is swallowed, so a build that has already finished is not
      // failed by the close.
      outputStream.c5();
      outputStream = null;
    } catch (System.IO.IOException) {
    }

    return 0;
  }

  private int WriteRecord(ibp50h4 record)
  {
    return WriteRecord(record, (byte[]) null, 0);
  }

  private int WriteRecord(ibp50h4 record, byte[] data, int dataLength)
  {
    if (debugTrace)
      n ("WriteRecord.");

    int result = 0;
    ibp50h4 output = new ibp50h4 ();

    // The prefix counts the record text plus any appended image bytes, not the 4 prefix bytes
    // themselves.
    int length = record.d() + dataLength;

    // Big-endian length. Example: 117 record characters plus 5000 image bytes gives 5117 = 0x13FD,
    // written as 00 00 13 FD.
    output.a ((byte) (255 & (length >> 24)));
    output.a ((byte) (255 & (length >> 16)));
    output.a ((byte) (255 & (length >> 8)));
    output.a ((byte) (255 & length));

    // With `asciiOutput` false, each character goes through the static `ibp50h4.a` conversion
    // instead of being copied as is.
    if (asciiOutput) {
      output.a (record.a(), record.d ());
    } else {
      for (int i = 0; i < record.d (); i ++) {
	byte converted = ibp50h4.a (record.a(i));

	// A conversion result of 0 is written as 0xFF.
	if (converted == 0) { // nonascii
	  output.a ((byte) 0xFF);
	} else
	  output.a (converted);
      } // end for i
    } // end if ascii output

    // Image bytes are appended raw after the converted text, under the length prefix computed
    // above.
    if (dataLength > 0) { // at least imageviewdatarecord
      output.a (data, dataLength);
    } // end if dynamic record to follow..

    // The same path test as `OpenFile` decides between memory and stream, so the two stay
    // consistent for the whole build.
    if (bm(aa()) == 0) {  // write from memory
      outputData.b(output.c());
    } else { // normal file write
      try {
	outputStream.ay (output.c());
      } catch (System.IO.IOException) {
	throw new ibp50gv (6, "Cannot write to file \"" + aa() + "\".");
      }
    }

    return result;
  }

  private int AppendDate(ibp50h4 record, ibp50h4 date)
  {
    return AppendDate(record, date.a());
  }

  // appends yyyymmdd
  private int AppendDate(ibp50h4 record, string date)
  {
    if (debugTrace)
      n ("AppendDate.");

    // A value that `bm` measures at exactly 8 is used as given; anything else, including an empty
    // value, becomes the local current date in yyyyMMdd.
    if (bm(date) == 8)
      return record.d (date);

    record.d((System.DateTime.Now).ToString("yyyyMMdd"));
    return 0;
  }

  // appends hhmm
  private int AppendTime(ibp50h4 record, ibp50h4 time)
  {
    if (debugTrace)
      n ("AppendTime.");

    // Four or more characters are passed on with a width of 4; shorter values are replaced by the
    // local current time as HHmm.
    if (time.d () >= 4)
      return record.a (time.a(), 4);

    record.a((System.DateTime.Now).ToString("HHmm"), 4);
    return 0;
  }

  // various helper methods
  internal int a(ibp50h4 A_0, int A_1, int A_2)
  {
    // These overloads forward straight to `ajo`, so every record builder pads its fields through
    // one helper.
    return ajo.a(A_0, A_1, A_2);
  }

  internal int a(ibp50h4 A_0, string A_1, int A_2, char A_3, int A_4)
  {
    return ajo.a(A_0, A_1, A_2, A_3, A_4);
  }

  internal int a(ibp50h4 A_0, int A_1, int A_2, char A_3, int A_4)
  {
    return ajo.a(A_0, A_1, A_2, A_3, A_4);
  }

  protected internal override string ej(ibp50ay setting)
  {
    // Each setting name answers a get when `setting.c()` is true and otherwise applies the new
    // value. Names not matched here fall through to `base.ej`.
    if (setting.a ("IncludeAddenda")) {
      if (setting.c ())
	return includeAddenda ? "True" : "False";
      includeAddenda = setting.e();
      return ibp50h5.d;
    }

    if (setting.a ("ASCIIOutput")) {
      if (setting.c ())
	return asciiOutput ? "True" : "False";
      asciiOutput = setting.e();
      return ibp50h5.d;
    }

    // Setting the count goes through `f(int)`, so 0 throws and shrinking or growing follows the
    // same rules as a direct call.
    if (setting.a ("BundleCount")) {
      if (setting.c ())
	return "" + w ();
      f (setting.b());
      return ibp50h5.d;
    } // end count

    // Goes through `h(int)`, so an out-of-range index throws and the current selection stays as it
    // was.
    if (setting.a ("BundleIndex")) {
      if (setting.c ())
	return "" + @as();
      h (setting.b());
      return ibp50h5.d;
    } // end index

    if (setting.a ("Overwrite")) {
      if (setting.c ())
	return overwrite ? "True" : "False";
      overwrite = setting.e();
      return ibp50h5.d;
    }

    if (setting.a ("OverwriteRemoteFile")) {
      if (setting.c ())
	return overwriteRemote ? "True" : "False";
      overwriteRemote = setting.e();
      return ibp50h5.d;
    }

    if (setting.a ("ArchiveType")) {
      if (setting.c ())
	return archiveType.a ();
      archiveType.a (setting.a());
      return ibp50h5.d;
    }

    if (setting.a ("ResendIndicator")) {
      if (setting.c ())
	return resendIndicator? "True" : "False";
      resendIndicator = setting.e();
      return ibp50h5.d;
    }

    if (setting.a ("TestFile")) {
      if (setting.c ())
	return testFile? "True" : "False";
      testFile = setting.e();
      return ibp50h5.d;
    }

    if (setting.a ("FileCreationDate")) {
      if (setting.c ())
	return fileCreationDate.a ();
      fileCreationDate.a (setting.a());
      return ibp50h5.d;
    } // end filecreationDate

    if (setting.a ("FileCreationTime")) {
      if (setting.c ())
	return fileCreationTime.a ();
      fileCreationTime.a (setting.a());
      return ibp50h5.d;
    } // end filecreationTime

    if (setting.a ("CashLetterCreationDate")) {
      if (setting.c ())
	return cashLetterCreationDate.a ();
      cashLetterCreationDate.a (setting.a());
      return ibp50h5.d;
    } // end clcreationDate

    if (setting.a ("CashLetterCreationTime")) {
      if (setting.c ())
	return cashLetterCreationTime.a ();
      cashLetterCreationTime.a (setting.a());
      return ibp50h5.d;
    } // end clcreationTime

    // BundleCreationDate and BundleId act on the selected bundle and throw when `bundleIndex` is
    // out of range.
    if (setting.a ("BundleCreationDate")) { // current bundle
      if (setting.c ())
	return CurrentBundle().b.a ();
      CurrentBundle().b.a (setting.a());
      return ibp50h5.d;
    } // end bundlecreationDate

    if (setting.a ("FileId")) {
      if (setting.c ())
	return fileIdModifier.a ();
      fileIdModifier.a (setting.a());
      return ibp50h5.d;
    } // end file id

    if (setting.a ("CountryCode")) {
      if (setting.c ())
	return countryCode.a ();
      countryCode.a (setting.a());
      return ibp50h5.d;
    } // end country code

    if (setting.a ("BundleId")) { // current bundle
      if (setting.c ())
	return CurrentBundle().c.a ();
      CurrentBundle().c.a (setting.a());
      return ibp50h5.d;
    } // end bundle id

    if (setting.a ("ReturnAcceptance")) {
      if (setting.c ())
	return returnAcceptance.a ();
      returnAcceptance.a (setting.a());
      return ibp50h5.d;
    } // end return acceptance

    if (setting.a ("DebugTrace")) {
      if (setting.c ())
	return debugTrace? "True" : "False";
      debugTrace = setting.e();
      return ibp50h5.d;
    } // debugtrace

    if (setting.a ("BOFDIndicator")) {
      if (setting.c ())
	return ibp50h5.d + bofdIndicator;

      // Only the first character of the value is checked and stored; N, U and Y are accepted and
      // anything else throws code -1.
      switch (setting.a()[0]) {
      case 'N':
      case 'U':
      case 'Y':
	break;
      default:
	throw new ibp50gv (-1, "Invalid BOFDIndicator.");
      }

      bofdIndicator = setting.a()[0];
      return ibp50h5.d;
    }

    // Unrecognised setting names are passed to the base class.
    return base.ej (setting);
  }
} // end cashletter
}
