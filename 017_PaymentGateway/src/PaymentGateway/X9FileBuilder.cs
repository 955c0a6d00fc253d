/*
 * Builds a cash letter file of check records, each written with a four-byte length prefix, into a
 * local file or, when no file name is set, into an in-memory buffer. SaveFile can then upload the
 * file using connection settings passed to base-class members. Callers set file-level values
 * through the setters and HandleProperty, size the bundle list with SetBundleCount, and choose a
 * bundle with SetBundleIndex before setting per-bundle values. BuildFile writes the records in a
 * fixed order: a file header, a cash letter header, then for each bundle a header, its items and a
 * control record, then a cash letter control and a file control record. Running amounts and image
 * counters are kept in fields between those steps. Reset restores the defaults and is also run by
 * the constructor.
 */
namespace PaymentGateway {
	internal sealed class X9FileBuilder : FileWriterBase {
		private bool includeAddenda;
		/// <summary>
		/// Stays null unless the owner passed to the constructor implements ILicensedComponent;
		/// while it is null, ReportStatus and LogStatus do nothing.
		/// </summary>
		private ILicensedComponent statusTarget;
		private bool debugTrace;
		/// <summary>
		/// Bundle that the per-bundle setters and getters act on. SetBundleIndex keeps it in range,
		/// but SetBundleCount does not move it, so after the list shrinks the per-bundle getters
		/// return empty values and the setters throw.
		/// </summary>
		private int bundleIndex;
		/// <summary>
		/// Chooses the letter in the cash letter header: 0 gives N, 1 gives E, 2 gives I, 3 gives
		/// F, and any other value gives N. A value of 0 also makes BuildBundleControlRecord report
		/// an error when images were written.
		/// </summary>
		private int recordType;
		/// <summary>
		/// SetCollectionType accepts only 1, 2, 3 or 20. With 20, BuildFile writes no item records,
		/// and the file control total counts no item records.
		/// </summary>
		private int collectionType;
		private bool testFile;
		private bool resendIndicator;
		private bool overwrite;
		private bool overwriteRemoteFile;
		private bool asciiOutput;
		private bool allowAllBofdIndicators;
		/// <summary>
		/// Written into every check detail record. Unless AllowAllBOFDIndicators is on, only N, U
		/// or Y can be set through HandleProperty.
		/// </summary>
		private char bofdIndicator;
		/// <summary>
		/// Set by PrepareTempFile so that SaveFile deletes the generated file after a successful
		/// upload.
		/// </summary>
		private bool usingTempFile;
		/// <summary>
		/// Counts image view data records written since the last file header. It is the record
		/// count in the cash letter control record, and the file control total adds it twice.
		/// </summary>
		internal int RecordCount;
		/// <summary>
		/// Images written in the current bundle. Each bundle header and each bundle control record
		/// resets it.
		/// </summary>
		internal int ImageCount;
		/// <summary>
		/// One PipelineState per bundle. Reset leaves exactly one.
		/// </summary>
		private LineItemList bundles = new LineItemList();
		private StringSlots fileHeader = new StringSlots();
		private DeviceConfiguration fileOptions = new DeviceConfiguration();
		private OutputWriter documentationType = new OutputWriter();
		private OutputWriter businessDate = new OutputWriter();
		private OutputWriter destinationName = new OutputWriter();
		private OutputWriter destinationRouting = new OutputWriter();
		/// <summary>
		/// Receives every record when no file name is set; GetImageData returns its contents.
		/// </summary>
		private OutputWriter outputData = new OutputWriter();
		private OutputWriter fileId = new OutputWriter();
		private OutputWriter fileName = new OutputWriter();
		private OutputWriter fileUserField = new OutputWriter();
		private OutputWriter settlementDate = new OutputWriter();
		private OutputWriter reservedField = new OutputWriter();
		private OutputWriter cashLetterId = new OutputWriter();
		private OutputWriter fileCreationDate = new OutputWriter();
		private OutputWriter fileCreationTime = new OutputWriter();
		private OutputWriter countryCode = new OutputWriter();
		private OutputWriter cashLetterCreationDate = new OutputWriter();
		private OutputWriter cashLetterCreationTime = new OutputWriter();
		private OutputWriter fedWorkType = new OutputWriter();
		private OutputWriter returnAcceptance = new OutputWriter();
		private OutputWriter archiveType = new OutputWriter();
		private OutputWriter detailAddendumRecordNumber = new OutputWriter();
		/// <summary>
		/// Sum of check amounts over the whole file. Credit records add nothing to it or to the
		/// bundle total below.
		/// </summary>
		private long fileTotalAmount = 0;
		private long bundleTotalAmount = 0;
		/// <summary>
		/// Non-null only between OpenFile and CloseFile, and only when a file name is set.
		/// </summary>
		private RecordFileStream outputStream = null;
		internal ValueEncoder RecordFormatter = new ValueEncoder();
		/// <summary>
		/// A GatewayException from Reset is swallowed, so construction completes even if setting
		/// the defaults fails.
		/// </summary>
		public X9FileBuilder(object owner, object context):base(owner, context) {
			if (owner is ILicensedComponent)
				statusTarget = (ILicensedComponent)owner;
			try {
				Reset();
			}
			catch (GatewayException) {
			}
		}
		/// <summary>
		/// The code argument is ignored; only the message is forwarded.
		/// </summary>
		public override void ReportStatus(int code, string message) {
			if (statusTarget != null)
				statusTarget.FireStatus(message);
		}
		public void LogStatus(string message) {
			if (statusTarget != null)
				statusTarget.FireStatus(message);
		}
		public void SetFileHeader(StringSlots header) {
			fileHeader = header;
		}
		public void SetFileOptions(DeviceConfiguration options) {
			fileOptions = options;
		}
		/// <summary>
		/// Returns the item list of the current bundle, or null if the index fails validation. This
		/// is the same list BuildFile reads, so changes made to it go into the next build.
		/// </summary>
		public LineItemList GetBundles() {
			try {
				ValidateCurrentBundle();
			}
			catch (GatewayException) {
				return null;
			}
			return CurrentBundle().Text;
		}
		public StringSlots GetFileHeader() {
			return fileHeader;
		}
		public DeviceConfiguration GetFileOptions() {
			return fileOptions;
		}
		/// <summary>
		/// Throws for an index outside 0 to count minus one and otherwise returns 0, so callers
		/// that ignore the result still stop on a bad index.
		/// </summary>
		private int ValidateBundleIndex(int index) {
			if (index < 0 || index >= bundles.R())
				throw new GatewayException(-1, "Invalid bundle index.");
			return 0;
		}
		private int ValidateCurrentBundle() {
			return ValidateBundleIndex(bundleIndex);
		}
		private PipelineState CurrentBundle() {
			if (ValidateCurrentBundle() != 0)
				return null;
			else
				return (PipelineState)bundles.L(bundleIndex);
		}
		/// <summary>
		/// Resizes while keeping existing bundles. An equal count changes nothing, a smaller count
		/// trims the list through T, and a larger count appends new PipelineState objects. Going
		/// from 1 to 3, for example, keeps bundle 0 and appends two empty bundles.
		/// </summary>
		public int SetBundleCount(int count) {
			if (count <= 0)
				throw new GatewayException(-1, "You must have at least one bundle within the Cash Letter.");
			if (count == bundles.R())
				return 0;
			if (count < bundles.R()) {
				bundles.T(count);
				return 0;
			}
			for (int index = bundles.R(); index < count; index++)
				bundles.W(new PipelineState());
			return 0;
		}
		public int SetBundleIndex(int index) {
			ValidateBundleIndex(index);
			bundleIndex = index;
			return 0;
		}
		public int GetBundleIndex() {
			return bundleIndex;
		}
		public int GetBundleCount() {
			return bundles.R();
		}
		public int SetBusinessDate(string value) {
			return businessDate.a(value);
		}
		/// <summary>
		/// Stored in the current bundle's Central slot, which BuildFile writes as the two-character
		/// cycle number in the bundle header and in each image view data record. Throws if the
		/// current index is invalid.
		/// </summary>
		public int SetCycleNumber(string value) {
			ValidateCurrentBundle();
			CurrentBundle().Central.a(value);
			return 0;
		}
		public int SetDestinationName(string value) {
			return destinationName.a(value);
		}
		public int SetDestinationRouting(string value) {
			return destinationRouting.a(value);
		}
		public int SetFileName(string value) {
			return fileName.a(value);
		}
		/// <summary>
		/// Stored in the current bundle's Alternate slot, which is written as the nine-character
		/// routing field of the bundle header.
		/// </summary>
		public int SetReturnRoutingNumber(string value) {
			ValidateCurrentBundle();
			CurrentBundle().Alternate.a(value);
			return 0;
		}
		public int SetSettlementDate(string value) {
			return settlementDate.a(value);
		}
		public int SetRecordType(int value) {
			recordType = value;
			return 0;
		}
		public int SetDocumentationType(string value) {
			return documentationType.a(value);
		}
		/// <summary>
		/// Any value other than the four accepted ones throws, leaving the previous value in place.
		/// </summary>
		public int SetCollectionType(int value) {
			switch (value) {
				case 1:
				case 2:
				case 3:
				case 20:
					collectionType = value;
					return 0;
				default:
					throw new GatewayException(-1, "Invalid value for CollectionType.");
			}
		}
		public int SetCashLetterId(string value) {
			return cashLetterId.a(value);
		}
		public string GetBusinessDate() {
			return businessDate.K();
		}
		/// <summary>
		/// Returns an empty string instead of throwing when the current bundle index is invalid;
		/// GetReturnRoutingNumber behaves the same way.
		/// </summary>
		public string GetCycleNumber() {
			try {
				ValidateCurrentBundle();
			}
			catch (GatewayException) {
				return "";
			}
			return CurrentBundle().Central.K();
		}
		public string GetReturnRoutingNumber() {
			try {
				ValidateCurrentBundle();
			}
			catch (GatewayException) {
				return "";
			}
			return CurrentBundle().Alternate.K();
		}
		public string GetDestinationName() {
			return destinationName.K();
		}
		public string GetDestinationRouting() {
			return destinationRouting.K();
		}
		public string GetFileName() {
			return fileName.K();
		}
		public string GetSettlementDate() {
			return settlementDate.K();
		}
		public int GetRecordType() {
			return recordType;
		}
		public string GetDocumentationType() {
			return documentationType.K();
		}
		public int GetCollectionType() {
			return collectionType;
		}
		public string GetCashLetterId() {
			return cashLetterId.K();
		}
		/// <summary>
		/// The origin values come from the StringSlots given to SetFileHeader and appear in the
		/// header, addendum, image and control records.
		/// </summary>
		public string GetOriginName() {
			return fileHeader.GetName();
		}
		public string GetOriginRouting() {
			return fileHeader.GetRoutingNumber();
		}
		public string GetOriginReference() {
			return fileHeader.GetReference();
		}
		public string GetOriginCompanyId() {
			return fileHeader.GetCompanyId();
		}
		public byte[] GetImageData() {
			return outputData.R();
		}
		/// <summary>
		/// The base reset runs first. The header, bundle list and options are then replaced with
		/// new objects, so anything set earlier is dropped, and the list is rebuilt with a single
		/// bundle at index 0. The defaults are country "US", file ID "0", return acceptance "0",
		/// archive type a single space, both overwrite flags on, BOFD indicator 'Y', addenda on and
		/// converted (non-ASCII) output.
		/// </summary>
		public void Reset() {
			base.rZ();
			fileHeader = new StringSlots();
			bundles = new LineItemList();
			fileOptions = new DeviceConfiguration();
			bundles.Clear();
			SetBundleCount(1);
			bundleIndex = 0;
			countryCode.a("US");
			testFile = false;
			resendIndicator = false;
			fileId.a("0");
			returnAcceptance.a("0");
			archiveType.a(" ");
			fileHeader.ClearAll();
			fileTotalAmount = 0;
			RecordCount = 0;
			ImageCount = 0;
			overwrite = true;
			overwriteRemoteFile = true;
			recordType = 0;
			collectionType = 0;
			documentationType.J();
			businessDate.J();
			destinationName.J();
			destinationRouting.J();
			outputData.J();
			fileName.J();
			settlementDate.J();
			cashLetterId.J();
			fileCreationDate.J();
			fileCreationTime.J();
			cashLetterCreationDate.J();
			cashLetterCreationTime.J();
			fedWorkType.J();
			reservedField.J();
			detailAddendumRecordNumber.J();
			asciiOutput = false;
			debugTrace = false;
			allowAllBofdIndicators = false;
			bofdIndicator = 'Y';
			includeAddenda = true;
		}
		/// <summary>
		/// Each record is handed to WriteRecord as it is built, so records appear in the order
		/// these calls run. Amounts and image counts gathered while writing items are read later by
		/// the control records.
		/// </summary>
		public int BuildFile() {
			if (debugTrace)
				LogStatus("do_BuildFile.");
			PrepareBuild();
			try {
			// The finally block closes the output even when a record fails midway, so a local file
			// can be left holding only the records written before the failure.
			OpenFile();
			BuildFileHeaderRecord();
			BuildCashLetterHeaderRecord();
			for (int bundleNo = 0; bundleNo < bundles.R(); bundleNo++) {
				PipelineState bundle = (PipelineState)bundles.L(bundleNo);
				BuildBundleHeaderRecord(bundleNo);
				// A missing item list is replaced with an empty one, so the counting loops in the
				// control records can read it.
				if (bundle.Text == null)
					bundle.Text = new LineItemList();
				// Collection type 20 means no item records; any other type requires at least one
				// item in every bundle.
				if (GetCollectionType() != 20) {
					if (bundle.Text.R() == 0)
						throw new GatewayException(-1, "The CollectionType indicates check detail records are contained in the file, but no Checks are present.");
					CheckImageFiles(bundleNo);
					StringList credits = new StringList();
					StringList checks = new StringList();
					// The first pass sorts item positions into credits and checks and stops on the
					// first null entry.
					for (int index = 0; index < bundle.Text.R(); index++) {
						CheckDetailCore item = (CheckDetailCore)bundle.Text.L(index);
						if (item == null) {
							OutputWriter message = new OutputWriter();
							message.a("Check at index ");
							message.o(index);
							message.G(" is null.");
							throw new GatewayException(-1, message.K());
						}
						if (item.IsCredit())
							credits.L(index);
						else
							checks.L(index);
					}
					// Each credit is written just before the check at the same position in its
					// list, so there cannot be more credits than checks. For items [check, credit,
					// check], credits holds [1] and checks holds [0, 2]. The output is then credit
					// 1, check 0, check 2.
					if (credits.L() > checks.L())
						throw new GatewayException(-1, "The number of Credit records cannot exceed the number of Check records.");
					for (int index = 0; index < checks.L(); index++) {
						if (index < credits.L()) {
							CheckDetailCore credit = (CheckDetailCore)bundle.Text.L(credits.J(index));
							if (credit == null) {
								OutputWriter message = new OutputWriter();
								message.a("Check at index ");
								message.o(index);
								message.G(" is null.");
								throw new GatewayException(-1, message.K());
							}
							BuildCreditRecord(credit);
						}
						CheckDetailCore check = (CheckDetailCore)bundle.Text.L(checks.J(index));
						if (check == null) {
							OutputWriter message = new OutputWriter();
							message.a("Check at index ");
							message.o(index);
							message.G(" is null.");
							throw new GatewayException(-1, message.K());
						}
						BuildDetailRecord(check);
						// For each check the order is the detail record, the optional addendum,
						// the front image view detail and data records, then the back ones. A side
						// with no image writes nothing.
						if (includeAddenda)
							BuildAddendumARecord(check);
						BuildImageViewDetailRecord(check, 0);
						BuildImageViewDataRecord(check, 0, bundle.Central.K());
						BuildImageViewDetailRecord(check, 1);
						BuildImageViewDataRecord(check, 1, bundle.Central.K());
					}
				}
				else if (bundle.Text.R() > 0)
					FireError(-1, "The CollectionType indicates check detail records should not be contained in the file. The Checks in the collection were ignored.");
				BuildBundleControlRecord(bundleNo);
			}
			// These two records come after the bundle loop because they need the totals and counts
			// from every bundle.
			BuildCashLetterControlRecord();
			BuildFileControlRecord();
			} finally {
				CloseFile();
			}
			return 0;
		}
		/// <summary>
		/// An empty name, or one with no slash or backslash, is replaced by the full path of a new
		/// temp file, and overwrite is forced on. A bare name such as "out.dat" is therefore not
		/// used as the output path.
		/// </summary>
		private int PrepareTempFile() {
			if (debugTrace)
				LogStatus("CreateTempFile.");
			usingTempFile = false;
			if (fileName.u() == 0 || (!fileName.i("\\") && !fileName.i("/"))) {
				overwrite = true;
				usingTempFile = true;
				FileHandle tempFile = FileHandle.CreateTempFile("");
				fileName.a(tempFile.GetFullName());
			}
			return 0;
		}
		/// <summary>
		/// Connection values from fileOptions are applied before the build. The file is then
		/// written to disk and sent under the remote file and path from fileOptions. The temp file
		/// is deleted and the file name cleared only when every step succeeds; after that, the next
		/// SaveFile picks a new temp file unless a path has been set.
		/// </summary>
		public int SaveFile() {
			try {
				PrepareTempFile();
				this.Kp(fileOptions.GetUser());
				this.KK(fileOptions.GetPassword());
				base.rk(fileOptions.GetRemoteHost());
				this.Ki(fileOptions.GetRemotePort());
				base.rn(fileOptions.GetTimeout());
				BuildFile();
				base.rs(true);
				base.z();
				KA(2);
				base.rV(GetFileName());
				this.KJ(fileOptions.GetRemoteFile());
				this.KR(fileOptions.GetRemotePath());
				// If this.QC() is true while OverwriteRemoteFile is false, the upload stops with
				// code 8, naming this.QG(). By that point the local file has already been built.
				if (this.QC() && !overwriteRemoteFile) {
					OutputWriter message = new OutputWriter();
					message.a("File \"");
					message.G(this.QG());
					message.G("\" exists on the server, and OverwriteRemoteFile is set to false.");
					throw new GatewayException(8, message.K());
				}
				QB();
				base.L();
				base.rs(false);
				if (usingTempFile)
					DeleteTempFile(GetFileName());
				SetFileName("");
				return 0;
			}
			finally {
				base.rs(false);
			}
		}
		/// <summary>
		/// A file that no longer exists counts as deleted.
		/// </summary>
		private bool DeleteTempFile(string path) {
			FileHandle file = new FileHandle(path);
			if (file.Exists())
				return file.Delete();
			else
				return true;
		}
		private int PrepareBuild() {
			return 0;
		}
		/// <summary>
		/// The counters and the file total are reset here because this record is always written
		/// first, so repeated builds start from zero. The test flag writes T or P, and the resend
		/// flag writes Y or N.
		/// </summary>
		private int BuildFileHeaderRecord() {
			if (debugTrace)
				LogStatus("BuildFileHeaderRecord");
			OutputWriter record = new OutputWriter();
			RecordCount = 0;
			ImageCount = 0;
			fileTotalAmount = 0;
			record.a("01");
			record.G("03");
			record.J(testFile ? 'T' : 'P');
			AppendText(record, GetDestinationRouting(), 9, ' ', 1);
			AppendText(record, GetOriginRouting(), 9, ' ', 1);
			// AppendDate and AppendTime substitute the current date or time when the stored value
			// has the wrong length.
			AppendDate(record, fileCreationDate);
			AppendTime(record, fileCreationTime);
			record.J(resendIndicator ? 'Y' : 'N');
			AppendText(record, GetDestinationName(), 18, ' ', 1);
			AppendText(record, GetOriginName(), 18, ' ', 1);
			AppendText(record, fileId.K(), 1, ' ', 1);
			AppendText(record, countryCode.K(), 2, ' ', 1);
			AppendText(record, fileUserField.K(), 4, ' ', 1);
			record.J(' ');
			WriteRecord(record);
			return 0;
		}
		/// <summary>
		/// Returns the result of appending the record-type letter.
		/// </summary>
		private int BuildCashLetterHeaderRecord() {
			if (debugTrace)
				LogStatus("BuildCashLetterHeaderRecord.");
			OutputWriter record = new OutputWriter();
			int result = 0;
			record.a("10");
			AppendNumber(record, GetCollectionType(), 2);
			AppendText(record, GetDestinationRouting(), 9, ' ', 1);
			AppendText(record, GetOriginRouting(), 9, ' ', 1);
			AppendDate(record, GetBusinessDate());
			AppendDate(record, cashLetterCreationDate);
			AppendTime(record, cashLetterCreationTime);
			switch (GetRecordType()) {
				case 0:
					result = record.J('N');
					break;
				case 1:
					result = record.J('E');
					break;
				case 2:
					result = record.J('I');
					break;
				case 3:
					result = record.J('F');
					break;
				default:
					result = record.J('N');
					break;
			}
			AppendText(record, GetDocumentationType(), 1, ' ', 1);
			AppendText(record, GetCashLetterId(), 8, ' ', 1);
			AppendText(record, GetOriginReference(), 14, ' ', 1);
			AppendText(record, GetOriginCompanyId(), 10, ' ', 1);
			AppendText(record, fedWorkType.K(), 1, ' ', 1);
			record.G("  ");
			record.J(' ');
			WriteRecord(record);
			return result;
		}
		/// <summary>
		/// Resets ImageCount and the bundle total, so the bundle control record reports only what
		/// was written after this header.
		/// </summary>
		private int BuildBundleHeaderRecord(int bundleNo) {
			if (debugTrace)
				LogStatus("BuildBundleHeaderRecord.");
			int result = 0;
			OutputWriter record = new OutputWriter();
			ImageCount = 0;
			bundleTotalAmount = 0;
			PipelineState bundle = (PipelineState)bundles.L(bundleNo);
			if (bundle == null)
				throw new GatewayException(508, "Error indexing bundles when building bundle header record.");
			record.a("20");
			AppendNumber(record, GetCollectionType(), 2);
			AppendText(record, GetDestinationRouting(), 9, ' ', 1);
			AppendText(record, GetOriginRouting(), 9, ' ', 1);
			AppendDate(record, GetBusinessDate());
			AppendDate(record, bundle.Outgoing);
			// The bundle ID uses the explicit BundleId first. If that is empty, a lone bundle
			// takes the cash letter ID, and otherwise the bundle's index is used.
			if (bundle.Lagging.u() > 0)
				result = AppendText(record, bundle.Lagging.K(), 10, ' ', 1);
			else if (bundleNo == 0 && bundles.R() == 1)
				result = AppendText(record, GetCashLetterId(), 10, ' ', 1);
			else
				result = AppendNumberField(record, bundleNo, 10, ' ', 1);
			// The bundle's position in the list goes into a four-wide numeric field.
			AppendNumber(record, bundleNo, 4);
			AppendText(record, bundle.Central.K(), 2, ' ', 1);
			AppendText(record, bundle.Alternate.K(), 9, ' ', 1);
			AppendText(record, fileUserField.K(), 5, ' ', 1);
			AppendText(record, reservedField.K(), 12, ' ', 1);
			WriteRecord(record);
			return result;
		}
		/// <summary>
		/// Carries the same MICR, amount and sequence fields as a detail record, but the amount is
		/// not added to any total and the item is not counted in the control records.
		/// </summary>
		private int BuildCreditRecord(CheckDetailCore check) {
			if (debugTrace)
				LogStatus("BuildCreditRecord.");
			OutputWriter record = new OutputWriter();
			record.a("61");
			AppendText(record, check.GetMICRAuxOnUs(), 15, ' ', 2);
			AppendText(record, check.GetMICRProcessingCode(), 1, ' ', 1);
			AppendText(record, check.GetMICRRoutingNumber(), 9, ' ', 1);
			AppendText(record, check.GetMICROnUs(), 20, ' ', 2);
			AppendText(record, check.GetAmount(), 10, '0', 2);
			AppendText(record, check.GetSequenceNumber(), 15, ' ', 1);
			AppendText(record, GetDocumentationType(), 1, ' ', 1);
			record.J(' ');
			record.J('3');
			record.J(' ');
			record.J(' ');
			record.m(3, ' ');
			WriteRecord(record);
			return 0;
		}
		/// <summary>
		/// The addendum count field is 1 when addenda are on and 0 otherwise. After writing, the
		/// amount text is converted through StringHelper.i and added to both the file and bundle
		/// totals.
		/// </summary>
		private int BuildDetailRecord(CheckDetailCore check) {
			if (debugTrace)
				LogStatus("BuildDetailRecord.");
			OutputWriter record = new OutputWriter();
			record.a("25");
			AppendText(record, check.GetMICRAuxOnUs(), 15, ' ', 2);
			AppendText(record, check.GetMICRProcessingCode(), 1, ' ', 1);
			AppendText(record, check.GetMICRRoutingNumber(), 9, ' ', 1);
			AppendText(record, check.GetMICROnUs(), 20, ' ', 2);
			AppendText(record, check.GetAmount(), 10, '0', 2);
			AppendText(record, check.GetSequenceNumber(), 15, ' ', 1);
			AppendText(record, GetDocumentationType(), 1, ' ', 1);
			AppendText(record, returnAcceptance.K(), 1, ' ', 1);
			record.J('1');
			record.J(bofdIndicator);
			AppendNumber(record, includeAddenda ? 1 : 0, 2);
			record.J('0');
			AppendText(record, archiveType.K(), 1, ' ', 1);
			WriteRecord(record);
			fileTotalAmount += ((StringHelper)this).i(check.GetAmount());
			bundleTotalAmount += ((StringHelper)this).i(check.GetAmount());
			return 0;
		}
		/// <summary>
		/// Uses the first character of DetailAddendumRecordNumber, or '0' when it is empty. The
		/// truncator flag writes Y or N.
		/// </summary>
		private int BuildAddendumARecord(CheckDetailCore check) {
			if (debugTrace)
				LogStatus("BuildAddendaARecord.");
			OutputWriter record = new OutputWriter();
			record.a("26");
			record.J(detailAddendumRecordNumber.u() > 0 ? detailAddendumRecordNumber.N(0) : '0');
			AppendText(record, check.GetBOFDRoutingNumber(), 9, ' ', 1);
			AppendDate(record, GetBusinessDate());
			AppendText(record, check.GetSequenceNumber(), 15, ' ', 1);
			AppendText(record, check.GetBOFDAccountNumber(), 18, ' ', 2);
			AppendText(record, check.GetBOFDBranch(), 5, ' ', 1);
			AppendText(record, check.GetPayeeName(), 15, ' ', 1);
			record.J(check.GetBOFDTruncator() ? 'Y' : 'N');
			AppendText(record, check.GetBOFDConversionIndicator(), 1, ' ', 1);
			AppendText(record, check.GetBOFDCorrectionIndicator(), 1, ' ', 1);
			record.J(' ');
			record.G("   ");
			WriteRecord(record);
			return 0;
		}
		/// <summary>
		/// Side 0 is the front and side 1 the back. A zero length falls back to the size of the
		/// named file, and if it is still zero no record is written. An empty image-creator routing
		/// number is replaced by the origin routing number. This record does not change any
		/// counter.
		/// </summary>
		private int BuildImageViewDetailRecord(CheckDetailCore check, int side) {
			if (debugTrace)
				LogStatus("BuildImageViewDetailRecord.");
			OutputWriter record = new OutputWriter();
			string imageDate;
			string imageFile;
			int imageSize;
			if (side == 0) {
				imageDate = check.GetFrontImageCreationDate();
				imageSize = check.GetFrontImageLength();
				imageFile = check.GetFrontImageFilename();
			}
			else {
				imageDate = check.GetBackImageCreationDate();
				imageSize = check.GetBackImageLength();
				imageFile = check.GetBackImageFilename();
			}
			if (imageSize == 0)
				imageSize = GetImageFileSize(imageFile);
			if (imageSize == 0)
				return 0;
			string routing = check.GetImageCreatorRoutingNumber();
			if (((StringHelper)this).N(routing) == 0)
				routing = GetOriginRouting();
			record.a("50");
			record.J('1');
			AppendText(record, routing, 9, ' ', 1);
			AppendDate(record, imageDate);
			AppendNumber(record, check.GetImageFormat(), 2);
			AppendNumber(record, check.GetImageCompression(), 2);
			AppendNumber(record, imageSize, 7);
			AppendNumber(record, side, 1);
			record.G("00");
			record.J('0');
			record.G("  ");
			record.m(5, ' ');
			record.m(7, '0');
			record.m(7, '0');
			record.J(check.GetCanRecreateImages() ? '0' : '1');
			record.m(8, ' ');
			record.m(15, ' ');
			WriteRecord(record);
			return 0;
		}
		/// <summary>
		/// Writes nothing only when there is neither a length nor a file name. With a zero length,
		/// the file is loaded and its byte count becomes the size. The counters are incremented
		/// only here, so each written image counts once.
		/// </summary>
		private int BuildImageViewDataRecord(CheckDetailCore check, int side, string cycleNumber) {
			if (debugTrace)
				LogStatus("BuildImageViewDataRecord");
			OutputWriter record = new OutputWriter();
			string imageReference;
			int imageSize;
			byte[] imageData;
			string imageFile;
			if (side == 0) {
				imageSize = check.GetFrontImageLength();
				imageFile = check.GetFrontImageFilename();
				imageData = check.GetFrontImageData();
				imageReference = check.GetFrontImageReferenceKey();
			}
			else {
				imageSize = check.GetBackImageLength();
				imageFile = check.GetBackImageFilename();
				imageData = check.GetBackImageData();
				imageReference = check.GetBackImageReferenceKey();
			}
			if (imageSize == 0 && ((StringHelper)this).N(imageFile) == 0)
				return 0;
			if (imageSize == 0) {
				OutputWriter loaded = new OutputWriter();
				LoadImageFile(loaded, imageFile);
				imageSize = loaded.u();
				imageData = loaded.R();
			}
			RecordCount++;
			ImageCount++;
			record.a("52");
			AppendText(record, GetOriginRouting(), 9, ' ', 1);
			AppendDate(record, GetBusinessDate());
			AppendText(record, cycleNumber, 2, ' ', 1);
			AppendText(record, check.GetSequenceNumber(), 15, ' ', 1);
			record.m(16, ' ');
			record.m(16, ' ');
			record.m(16, ' ');
			record.J('0');
			record.m(4, ' ');
			record.m(4, ' ');
			record.m(4, ' ');
			record.m(4, ' ');
			// The reference key is written as its length in a four-wide field followed by the key
			// itself.
			AppendNumber(record, ((StringHelper)this).N(imageReference), 4);
			record.G(imageReference);
			record.m(5, '0');
			AppendNumber(record, imageSize, 7);
			// The image bytes follow the text of the record, and the length prefix covers both.
			WriteRecord(record, imageData, imageSize);
			return 0;
		}
		/// <summary>
		/// The item count skips credit records; it is taken from the bundle's list rather than from
		/// what was written.
		/// </summary>
		private int BuildBundleControlRecord(int bundleNo) {
			if (debugTrace)
				LogStatus("BuildBundleControlRecord");
			OutputWriter record = new OutputWriter();
			PipelineState bundle = (PipelineState)bundles.L(bundleNo);
			if (bundle == null)
				throw new GatewayException(508, "Error indexing bundles when building bundle control record.");
			// Reported through FireError, and the record is still written.
			if (GetRecordType() == 0 && ImageCount > 0)
				FireError(-1, "RecordType indicates no check images are to be present in the file, but one or more images were encountered in the Checks collection.");
			int itemCount = 0;
			for (int index = 0; index < bundle.Text.R(); index++) {
				CheckDetailCore check = (CheckDetailCore)bundle.Text.L(index);
				if (!check.IsCredit())
					itemCount++;
			}
			record.a("70");
			AppendNumber(record, itemCount, 4);
			RecordFormatter.q(record, bundleTotalAmount, 12);
			RecordFormatter.q(record, bundleTotalAmount, 12);
			AppendNumber(record, ImageCount, 5);
			record.m(20, ' ');
			record.m(25, ' ');
			WriteRecord(record);
			ImageCount = 0;
			bundleTotalAmount = 0;
			return 0;
		}
		/// <summary>
		/// Writes the bundle count in 6 digits, the check count (credits excluded) in 8, the file
		/// total in 14 and RecordCount in 9.
		/// </summary>
		private int BuildCashLetterControlRecord() {
			if (debugTrace)
				LogStatus("BuildCashLetterControlRecord.");
			OutputWriter record = new OutputWriter();
			int itemCount = 0;
			for (int bundleNo = 0; bundleNo < bundles.R(); bundleNo++) {
				PipelineState bundle = (PipelineState)bundles.L(bundleNo);
				for (int index = 0; index < bundle.Text.R(); index++) {
					CheckDetailCore check = (CheckDetailCore)bundle.Text.L(index);
					if (!check.IsCredit())
						itemCount++;
				}
			}
			record.a("90");
			AppendNumber(record, bundles.R(), 6);
			AppendNumber(record, itemCount, 8);
			RecordFormatter.q(record, fileTotalAmount, 14);
			AppendNumber(record, RecordCount, 9);
			AppendText(record, GetOriginName(), 18, ' ', 1);
			AppendDate(record, GetSettlementDate());
			record.m(15, ' ');
			WriteRecord(record);
			return 0;
		}
		private int BuildFileControlRecord() {
			if (debugTrace)
				LogStatus("BuildFileControlRecord.");
			OutputWriter record = new OutputWriter();
			int itemCount = 0;
			// The 4 covers the file header, cash letter header, cash letter control and file
			// control; each bundle adds a header and a control. For one bundle of 3 checks with
			// addenda, 1 credit and both images on every check, the total is 4 + 2 + 3×2 + 1 + 2×6
			// = 25.
			int totalRecords = 4;
			totalRecords += 2 * bundles.R();
			for (int bundleNo = 0; bundleNo < bundles.R(); bundleNo++) {
				PipelineState bundle = (PipelineState)bundles.L(bundleNo);
				for (int index = 0; index < bundle.Text.R(); index++) {
					CheckDetailCore check = (CheckDetailCore)bundle.Text.L(index);
					if (!check.IsCredit()) {
						if (includeAddenda)
							totalRecords += GetCollectionType() == 20 ? 0 : 2;
						else
							totalRecords += GetCollectionType() == 20 ? 0 : 1;
						itemCount++;
					}
					else {
						totalRecords += GetCollectionType() == 20 ? 0 : 1;
					}
				}
			}
			totalRecords += 2 * RecordCount;
			record.a("99");
			// The cash letter count is written as the fixed text "000001".
			record.G("000001");
			AppendNumber(record, totalRecords, 8);
			AppendNumber(record, itemCount, 8);
			RecordFormatter.q(record, fileTotalAmount, 16);
			AppendText(record, GetOriginReference(), 14, ' ', 1);
			AppendText(record, GetOriginCompanyId(), 10, ' ', 1);
			record.m(16, ' ');
			WriteRecord(record);
			return 0;
		}
		/// <summary>
		/// With no file name, the memory buffer is cleared and used instead. Errors carry code 8
		/// when the file exists and Overwrite is off, code 3 when it cannot be created, and code 4
		/// when an existing file cannot be opened.
		/// </summary>
		private int OpenFile() {
			if (debugTrace)
				LogStatus("OpenFile.");
			if (((StringHelper)this).N(GetFileName()) == 0) {
				outputData.J();
				return 0;
			}
			FileHandle file = new FileHandle(GetFileName());
			if (!overwrite && file.Exists())
				throw new GatewayException(8, "File \"" + GetFileName() + "\" exists and Overwrite is set to false.");
			if (!file.Exists()) {
				try {
					file.CreateNewFile();
				}
				catch (System.IO.IOException) {
					throw new GatewayException(3, "Cannot create file \"" + GetFileName() + "\".");
				}
			}
			try {
				outputStream = new RecordFileStream(file);
			}
			catch (System.IO.IOException) {
				if (file.Exists())
					throw new GatewayException(4, "Cannot open file \"" + GetFileName() + "\".");
				throw new GatewayException(3, "Cannot create file \"" + GetFileName() + "\".");
			}
			return 0;
		}
		/// <summary>
		/// Runs before any item of the bundle is written, so a missing image stops the build with
		/// earlier bundles already written. Empty file names are skipped, and messages for bundle 0
		/// leave out the bundle number.
		/// </summary>
		private int CheckImageFiles(int bundleNo) {
			if (debugTrace)
				LogStatus("CheckImageFiles.");
			PipelineState bundle = (PipelineState)bundles.L(bundleNo);
			if (bundle == null)
				throw new GatewayException(508, "Error indexing bundles when building bundle header record.");
			for (int index = 0; index < bundle.Text.R(); index++) {
				CheckDetailCore check = (CheckDetailCore)bundle.Text.L(index);
				string frontFile = check.GetFrontImageFilename();
				string backFile = check.GetBackImageFilename();
				if (frontFile.Length > 0 && !new FileHandle(frontFile).Exists()) {
					if (bundleNo == 0)
						throw new GatewayException(4, "FrontImageFilename specified at index " + index + " does not exist.");
					throw new GatewayException(4, "FrontImageFilename specified at index " + index + " in bundle " + bundleNo + " does not exist.");
				}
				if (backFile.Length > 0 && !new FileHandle(backFile).Exists()) {
					if (bundleNo == 0)
						throw new GatewayException(4, "BackImageFilename specified at index " + index + " does not exist.");
					throw new GatewayException(4, "BackImageFilename specified at index " + index + " in bundle " + bundleNo + " does not exist.");
				}
			}
			return 0;
		}
		/// <summary>
		/// A missing file gives 0, which makes the image view detail record skip that side.
		/// </summary>
		private int GetImageFileSize(string path) {
			if (debugTrace)
				LogStatus("GetImageFileSize.");
			FileHandle file = new FileHandle(path);
			if (!file.Exists())
				return 0;
			else
				return (int)file.Length();
		}
		/// <summary>
		/// Any failure while reading is reported as code 4 naming the path.
		/// </summary>
		private int LoadImageFile(OutputWriter target, string path) {
			if (debugTrace)
				LogStatus("LoadImageFile.");
			try {
				FileHandle file = new FileHandle(path);
				ByteReader reader = new ByteReader(file);
				byte[] data = new byte[(int)file.Length()];
				reader.pf(data);
				reader.pD();
				target.K(data);
			}
			catch (System.Exception) {
				throw new GatewayException(4, "Internal error opening image file \"" + path + "\".");
			}
			return 0;
		}
		/// <summary>
		/// An IOException on close is ignored, and the stream is cleared so a second call does
		/// nothing.
		/// </summary>
		private int CloseFile() {
			if (debugTrace)
				LogStatus("CloseFile.");
			try {
				if (outputStream == null)
					return 0;
				outputStream.pD();
				outputStream = null;
			}
			catch (System.IO.IOException) {
			}
			return 0;
		}
		private int WriteRecord(OutputWriter record) {
			return WriteRecord(record, null, 0);
		}
		/// <summary>
		/// The prefix is the big-endian length of the text plus the image. For an 80-character
		/// record with a 1000-byte image, 1080 is written as the bytes 0, 0, 4, 56.
		/// </summary>
		private int WriteRecord(OutputWriter record, byte[] image, int imageLength) {
			if (debugTrace)
				LogStatus("WriteRecord.");
			OutputWriter output = new OutputWriter();
			int length = record.u() + imageLength;
			output.d((byte)(255 & length >> 24));
			output.d((byte)(255 & length >> 16));
			output.d((byte)(255 & length >> 8));
			output.d((byte)(255 & length));
			if (asciiOutput) {
				output.y(record.K(), record.u());
			}
			else {
				// Each character is converted through OutputWriter.LG, and a result of 0 is
				// written as 255.
				for (int index = 0; index < record.u(); index++) {
					byte encoded = OutputWriter.LG(record.N(index));
					if (encoded == 0)
						output.d(255);
					else
						output.d(encoded);
				}
			}
			if (imageLength > 0)
				output.a(image, imageLength);
			// With no file name every record is added to the memory buffer; otherwise a write
			// failure becomes code 6.
			if (((StringHelper)this).N(GetFileName()) == 0) {
				outputData.L(output.R());
			}
			else {
				try {
					outputStream.pg(output.R());
				}
				catch (System.IO.IOException) {
					throw new GatewayException(6, "Cannot write to file \"" + GetFileName() + "\".");
				}
			}
			return 0;
		}
		private int AppendDate(OutputWriter record, OutputWriter date) {
			return AppendDate(record, date.K());
		}
		/// <summary>
		/// Only a value exactly eight characters long is kept; anything else, including a blank
		/// value, is replaced by today's date as yyyyMMdd.
		/// </summary>
		private int AppendDate(OutputWriter record, string date) {
			if (debugTrace)
				LogStatus("AppendDate.");
			if (((StringHelper)this).N(date) == 8)
				return record.G(date);
			record.G(System.DateTime.Now.ToString("yyyyMMdd"));
			return 0;
		}
		private int AppendTime(OutputWriter record, OutputWriter time) {
			if (debugTrace)
				LogStatus("AppendTime.");
			// A value shorter than four characters is replaced by the current time as HHmm.
			if (time.u() >= 4)
				return record.y(time.K(), 4);
			record.y(System.DateTime.Now.ToString("HHmm"), 4);
			return 0;
		}
		/// <summary>
		/// These helpers pass straight to RecordFormatter. This file uses alignment values 1 and 2,
		/// and the MICR on-us, auxiliary on-us, amount and BOFD account fields pass 2.
		/// </summary>
		internal int AppendNumber(OutputWriter record, int value, int width) {
			return RecordFormatter.C(record, value, width);
		}
		internal int AppendText(OutputWriter record, string value, int width, char padding, int alignment) {
			return RecordFormatter.t(record, value, width, padding, alignment);
		}
		internal int AppendNumberField(OutputWriter record, int value, int width, char padding, int alignment) {
			return RecordFormatter.s(record, value, width, padding, alignment);
		}
		/// <summary>
		/// Each branch returns the current value as text when request.K() is true, and otherwise
		/// assigns from the request and returns an empty string. Names not matched here go to the
		/// base class.
		/// </summary>
		protected internal override string HandleProperty(FieldRequest request) {
			if (request.P("IncludeAddenda")) {
				if (request.K())
					return includeAddenda ? "True" : "False";
				includeAddenda = request.N();
				return "";
			}
			if (request.P("ASCIIOutput")) {
				if (request.K())
					return asciiOutput ? "True" : "False";
				asciiOutput = request.N();
				return "";
			}
			if (request.P("BundleCount")) {
				if (request.K())
					return GetBundleCount().ToString();
				// Uses the same rules as SetBundleCount, so zero or a negative value throws.
				SetBundleCount(request.i());
				return "";
			}
			if (request.P("BundleIndex")) {
				if (request.K())
					return GetBundleIndex().ToString();
				SetBundleIndex(request.i());
				return "";
			}
			if (request.P("Overwrite")) {
				if (request.K())
					return overwrite ? "True" : "False";
				overwrite = request.N();
				return "";
			}
			if (request.P("OverwriteRemoteFile")) {
				if (request.K())
					return overwriteRemoteFile ? "True" : "False";
				overwriteRemoteFile = request.N();
				return "";
			}
			if (request.P("ArchiveType")) {
				if (request.K())
					return archiveType.K();
				archiveType.a(request.h());
				return "";
			}
			if (request.P("ResendIndicator")) {
				if (request.K())
					return resendIndicator ? "True" : "False";
				resendIndicator = request.N();
				return "";
			}
			if (request.P("TestFile")) {
				if (request.K())
					return testFile ? "True" : "False";
				testFile = request.N();
				return "";
			}
			if (request.P("FileCreationDate")) {
				if (request.K())
					return fileCreationDate.K();
				fileCreationDate.a(request.h());
				return "";
			}
			if (request.P("FileCreationTime")) {
				if (request.K())
					return fileCreationTime.K();
				fileCreationTime.a(request.h());
				return "";
			}
			if (request.P("CashLetterCreationDate")) {
				if (request.K())
					return cashLetterCreationDate.K();
				cashLetterCreationDate.a(request.h());
				return "";
			}
			if (request.P("CashLetterCreationTime")) {
				if (request.K())
					return cashLetterCreationTime.K();
				cashLetterCreationTime.a(request.h());
				return "";
			}
			if (request.P("FedWorkType")) {
				if (request.K())
					return fedWorkType.K();
				fedWorkType.a(request.h());
				return "";
			}
			// Acts on the current bundle; an invalid index throws from CurrentBundle. BundleId
			// below works the same way.
			if (request.P("BundleCreationDate")) {
				if (request.K())
					return CurrentBundle().Outgoing.K();
				CurrentBundle().Outgoing.a(request.h());
				return "";
			}
			if (request.P("FileId")) {
				if (request.K())
					return fileId.K();
				fileId.a(request.h());
				return "";
			}
			if (request.P("FileUserField")) {
				if (request.K())
					return fileUserField.K();
				fileUserField.a(request.h());
				return "";
			}
			if (request.P("ReservedField")) {
				if (request.K())
					return reservedField.K();
				reservedField.a(request.h());
				return "";
			}
			if (request.P("CountryCode")) {
				if (request.K())
					return countryCode.K();
				countryCode.a(request.h());
				return "";
			}
			if (request.P("BundleId")) {
				if (request.K())
					return CurrentBundle().Lagging.K();
				CurrentBundle().Lagging.a(request.h());
				return "";
			}
			if (request.P("ReturnAcceptance")) {
				if (request.K())
					return returnAcceptance.K();
				returnAcceptance.a(request.h());
				return "";
			}
			if (request.P("DebugTrace")) {
				if (request.K())
					return debugTrace ? "True" : "False";
				debugTrace = request.N();
				return "";
			}
			if (request.P("AllowAllBOFDIndicators")) {
				if (request.K())
					return allowAllBofdIndicators ? "True" : "False";
				allowAllBofdIndicators = request.N();
				return "";
			}
			// Only the first character of the value is used, and it is checked only when
			// AllowAllBOFDIndicators is off.
			if (request.P("BOFDIndicator")) {
				if (request.K())
					return bofdIndicator.ToString();
				if (allowAllBofdIndicators) {
					bofdIndicator = request.h()[0];
				}
				else {
					switch (request.h()[0]) {
						case 'N':
						case 'U':
						case 'Y':
							bofdIndicator = request.h()[0];
							break;
						default:
							throw new GatewayException(-1, "Invalid BOFDIndicator.");
					}
				}
				return "";
			}
			if (request.P("DetailAddendumRecordNumber")) {
				if (request.K())
					return detailAddendumRecordNumber.K();
				detailAddendumRecordNumber.a(request.h());
				return "";
			}
			// The item position from request.E() is checked against the current bundle's item
			// count. Switching an item to credit changes how it is written and counted in the next
			// build.
			if (request.P("CheckIsCredit")) {
				PipelineState bundle = (PipelineState)bundles.L(bundleIndex);
				int checkCount = bundle.Text.R();
				if (request.E() < 0 || request.E() >= checkCount) {
					OutputWriter message = new OutputWriter();
					message.a("Check at index ");
					message.o(request.E());
					message.G(" is null.");
					throw new GatewayException(-1, message.K());
				}
				CheckDetailCore check = (CheckDetailCore)bundle.Text.L(request.E());
				if (request.K())
					return check.IsCredit() ? "True" : "False";
				check.SetCredit(request.N());
				return "";
			}
			return base.HandleProperty(request);
		}
	}
}
