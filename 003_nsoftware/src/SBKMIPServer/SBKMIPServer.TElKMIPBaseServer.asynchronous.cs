/*
 * Builds KMIP response batch items for the signature verify, MAC, MAC verify, RNG retrieve, RNG
 * seed and hash operations, and appends each one to the server's shared FResponseMessage. Each of
 * the six methods follows the same path. When a dumper is installed and its level is not ddlNone,
 * it logs every argument. It then adds a batch item with an operation code and the result status,
 * fills the common fields and the operation-specific fields, and asks the item whether its
 * required fields are set. An item that fails that check is removed from FResponseMessage before
 * an EElKMIPError is thrown, so a rejected call does not leave a partly filled item in the
 * message.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBSocket;
using Type = System.Type;
#pragma warning disable 1591

namespace SBKMIPServer
{
public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase
{
  /// <summary>
  /// Adds a signature verify response to FResponseMessage. ResultStatus and ValidityIndicator are
  /// stored as given, with no range check here. Data, CorrelationValue, UniqueID and
  /// AsynchronousCorrelationValue may be null. Which combinations are acceptable is decided by the
  /// item's IsSet check at the end, not by this method, and a rejected item is removed before
  /// EElKMIPError is thrown.
  /// </summary>
  public void SignatureVerify(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] Data = null, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        { 
            // Index of the batch item created below. Every later field assignment goes through
            // FResponseMessage[Item], so this index must keep pointing at the same item from
            // AddBatchItem until the final IsSet check.
            int Item;
  
            // Local alias for this, used by the logging and item-building code below.
            TElKMIPBaseServer _this = this;
  
              
            // Logging is skipped entirely when no dumper is installed or its level is ddlNone, so
            // none of the string concatenation below runs in that case. The dumper is fetched
            // again for each line rather than kept in a local, and each line carries its own
            // level, ddlDebug or ddlTrace, for the dumper to act on.
            if((SBDumper.__Global.Dumper() != null)
              && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                
            // The first line names the operation being answered and the following lines log each
            // argument. A null UniqueIdentifier concatenates as empty text, so it logs as
            // "UniqueIdentifier: " with nothing after it.
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Creating response message with result of signature verify operation");
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "UniqueIdentifier: " + UniqueIdentifier);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Validity Indicator: " + SBStrUtils.__Global.IntToStr(ValidityIndicator));
            
            // Payload bytes are tagged ddlTrace, while the identifiers, status values and
            // correlation values are tagged ddlDebug.
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Data:");
            // A null array is passed with a count of 0, so the code never reads Length on null.
            // For example, a 20-byte Data logs offset 0 and count 20, while a null Data logs
            // offset 0 and count 0.
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", Data, 0,Data != null ? (Data).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "CorrelationValue:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", CorrelationValue, 0,CorrelationValue != null ? (CorrelationValue).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "UniqueID:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", UniqueID, 0,UniqueID != null ? (UniqueID).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Asynchronous Correlation Value:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", AsynchronousCorrelationValue, 0,AsynchronousCorrelationValue != null ? (AsynchronousCorrelationValue).Length : 0);
            }
            // Creates the batch item for operation code 34 with the given result status and
            // returns its index. The item must come back as a TElKMIPSignatureVerifyResponse,
            // because the 'as' casts below yield null for any other type, and the field
            // assignments would then throw NullReferenceException instead of EElKMIPError.
            Item = _this.FResponseMessage.AddBatchItem(34, ResultStatus);
            // UniqueID belongs to the common batch item type and is set before the typed fields.
            // It is assigned even when the argument is null.
            _this.FResponseMessage[Item].UniqueID = UniqueID;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).UniqueIdentifier = UniqueIdentifier;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).ValidityIndicator = ValidityIndicator;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).Data = Data;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).CorrelationValue = CorrelationValue;
            // The item's extension is written only when one is supplied. A null argument leaves
            // whatever the item already had.
            if(MessageExtension != null)
              _this.FResponseMessage[Item].MessageExtension = MessageExtension;
            // Assigned unconditionally, unlike MessageExtension, so a null argument is written
            // through to the item.
            _this.FResponseMessage[Item].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // IsSet is consulted only after all fields are filled, so it judges the final state of
            // the item. The definition of required fields lives in the response class, not here.
            if(!_this.FResponseMessage[Item].IsSet())
            {
              // AddBatchItem already appended the item, so it has to be removed here; otherwise an
              // incomplete item would stay in FResponseMessage alongside the valid ones.
              _this.FResponseMessage.RemoveBatchItem(Item);
              // The same text is used by every method here, so the exception does not say which
              // field was missing.
              throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
        }
  
  /// <summary>
  /// Adds a MAC response holding UniqueIdentifier, MACData and CorrelationValue to
  /// FResponseMessage, using the same log, add, fill and validate sequence as SignatureVerify.
  /// MACData may be null according to the signature, and whether the item accepts that is left to
  /// IsSet.
  /// </summary>
  public void MAC(int ResultStatus, string UniqueIdentifier, byte[] MACData = null, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        { 
            int Item;
  
            TElKMIPBaseServer _this = this;
  
              
            // Same guard as in SignatureVerify: with no dumper, or with level ddlNone, none of the
            // logging below runs.
            if((SBDumper.__Global.Dumper() != null)
              && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "Creating response message with result of perform message authentication (MAC) code operation");
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "UniqueIdentifier: " + UniqueIdentifier);
            
            // MACData is this method's payload and is tagged ddlTrace, like Data in the other
            // methods.
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "MAC Data:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", MACData, 0,MACData != null ? (MACData).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "CorrelationValue:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", CorrelationValue, 0,CorrelationValue != null ? (CorrelationValue).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "UniqueID:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", UniqueID, 0,UniqueID != null ? (UniqueID).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "Asynchronous Correlation Value:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", AsynchronousCorrelationValue, 0,AsynchronousCorrelationValue != null ? (AsynchronousCorrelationValue).Length : 0);
            }
            // Uses operation code 35. The returned item has to be a TElKMIPMACResponse for the
            // typed assignments below to reach it.
            Item = _this.FResponseMessage.AddBatchItem(35, ResultStatus);
            _this.FResponseMessage[Item].UniqueID = UniqueID;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPMACResponse).UniqueIdentifier = UniqueIdentifier;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPMACResponse).MACData = MACData;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPMACResponse).CorrelationValue = CorrelationValue;
            // Same rule as in SignatureVerify: the extension is written only when it is non-null.
            if(MessageExtension != null)
              _this.FResponseMessage[Item].MessageExtension = MessageExtension;
            // Written even when null, so the item always ends up holding exactly the value passed
            // in.
            _this.FResponseMessage[Item].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // If the MAC item reports missing required fields, it is removed and EElKMIPError is
            // thrown, so no MAC item from this call remains.
            if(!_this.FResponseMessage[Item].IsSet())
            {
              _this.FResponseMessage.RemoveBatchItem(Item);
              throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
        }
  
  /// <summary>
  /// Adds a MAC verify response carrying UniqueIdentifier, ValidityIndicator and CorrelationValue.
  /// Unlike SignatureVerify it takes no Data argument, so this method logs nothing at ddlTrace.
  /// </summary>
  public void MACVerify(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        { 
            int Item;
  
            TElKMIPBaseServer _this = this;
  
              
            if((SBDumper.__Global.Dumper() != null)
              && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "Creating response message with result of perform message authentication code (MAC) verify operation");
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "UniqueIdentifier: " + UniqueIdentifier);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "Validity Indicator: " + SBStrUtils.__Global.IntToStr(ValidityIndicator));
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "CorrelationValue:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", CorrelationValue, 0,CorrelationValue != null ? (CorrelationValue).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "UniqueID:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", UniqueID, 0,UniqueID != null ? (UniqueID).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "Asynchronous Correlation Value:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", AsynchronousCorrelationValue, 0,AsynchronousCorrelationValue != null ? (AsynchronousCorrelationValue).Length : 0);
            }
            // Uses operation code 36, which is expected to produce a TElKMIPMACVerifyResponse.
            // ValidityIndicator is copied as given, with no check here against any set of allowed
            // values.
            Item = _this.FResponseMessage.AddBatchItem(36, ResultStatus);
            _this.FResponseMessage[Item].UniqueID = UniqueID;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPMACVerifyResponse).UniqueIdentifier = UniqueIdentifier;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPMACVerifyResponse).ValidityIndicator = ValidityIndicator;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPMACVerifyResponse).CorrelationValue = CorrelationValue;
            if(MessageExtension != null)
              _this.FResponseMessage[Item].MessageExtension = MessageExtension;
            _this.FResponseMessage[Item].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // Validation and rollback follow the same pattern as the other methods: on failure,
            // the item added by this call is removed before EElKMIPError reaches the caller.
            if(!_this.FResponseMessage[Item].IsSet())
            {
              _this.FResponseMessage.RemoveBatchItem(Item);
              throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
        }
  
  /// <summary>
  /// Adds an RNG retrieve response with the generated bytes in Data. Data has no default and comes
  /// right after ResultStatus, so callers must pass it explicitly. A null value still compiles, and
  /// IsSet judges it.
  /// </summary>
  public void RNGRetrieve(int ResultStatus, byte[] Data, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        { 
            int Item;
  
            TElKMIPBaseServer _this = this;
  
              
            // Same dumper guard as in the other methods; nothing below runs without a dumper or at
            // level ddlNone.
            if((SBDumper.__Global.Dumper() != null)
              && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "Creating response message with Random Number Generator (RNG) output");
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "Data:");
            // Random output is tagged ddlTrace, and a null Data logs a zero-length block.
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", Data, 0,Data != null ? (Data).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "UniqueID:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", UniqueID, 0,UniqueID != null ? (UniqueID).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "Asynchronous Correlation Value:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", AsynchronousCorrelationValue, 0,AsynchronousCorrelationValue != null ? (AsynchronousCorrelationValue).Length : 0);
            }
            // Uses operation code 37. The item must be a TElKMIPRNGRetrieveResponse, and Data is
            // its only typed field set here.
            Item = _this.FResponseMessage.AddBatchItem(37, ResultStatus);
            _this.FResponseMessage[Item].UniqueID = UniqueID;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPRNGRetrieveResponse).Data = Data;
            if(MessageExtension != null)
              _this.FResponseMessage[Item].MessageExtension = MessageExtension;
            _this.FResponseMessage[Item].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // The same rule applies as elsewhere: an item that IsSet rejects is removed before the
            // exception is thrown.
            if(!_this.FResponseMessage[Item].IsSet())
            {
              _this.FResponseMessage.RemoveBatchItem(Item);
              throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
        }
  
  /// <summary>
  /// Adds an RNG seed response reporting DataLength. DataLength is an int that is logged and
  /// assigned as given, so zero or negative values are not checked by this method.
  /// </summary>
  public void RNGSeed(int ResultStatus, int DataLength, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        { 
            int Item;
  
            TElKMIPBaseServer _this = this;
  
              
            if((SBDumper.__Global.Dumper() != null)
              && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "Creating response message with amount of seed data used");
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
            
            // DataLength is converted with IntToStr like ResultStatus. This method has no binary
            // payload, so it writes no ddlTrace lines.
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "DataLength: " + SBStrUtils.__Global.IntToStr(DataLength));
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "UniqueID:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", UniqueID, 0,UniqueID != null ? (UniqueID).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "Asynchronous Correlation Value:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", AsynchronousCorrelationValue, 0,AsynchronousCorrelationValue != null ? (AsynchronousCorrelationValue).Length : 0);
            }
            // Uses operation code 38, and the item is cast to TElKMIPRNGSeedResponse to set
            // DataLength.
            Item = _this.FResponseMessage.AddBatchItem(38, ResultStatus);
            _this.FResponseMessage[Item].UniqueID = UniqueID;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPRNGSeedResponse).DataLength = DataLength;
            if(MessageExtension != null)
              _this.FResponseMessage[Item].MessageExtension = MessageExtension;
            _this.FResponseMessage[Item].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // As in the other methods, a failed IsSet check removes the seed item and then throws
            // EElKMIPError.
            if(!_this.FResponseMessage[Item].IsSet())
            {
              _this.FResponseMessage.RemoveBatchItem(Item);
              throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
        }
  
  /// <summary>
  /// Adds a hash response holding Data and CorrelationValue. Unlike the other methods it takes no
  /// UniqueIdentifier, so the only identifier set on the item is the common UniqueID. Data and
  /// CorrelationValue both default to null, and IsSet decides whether the result is complete.
  /// </summary>
  public void Hash(int ResultStatus, byte[] Data = null, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        { 
            int Item;
  
            TElKMIPBaseServer _this = this;
  
              
            if((SBDumper.__Global.Dumper() != null)
              && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "Creating response message with result of the hash operation");
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
            
            // Hash output is tagged ddlTrace, the same level the other payloads use.
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "Data:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", Data, 0,Data != null ? (Data).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "CorrelationValue:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", CorrelationValue, 0,CorrelationValue != null ? (CorrelationValue).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "UniqueID:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", UniqueID, 0,UniqueID != null ? (UniqueID).Length : 0);
            
            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "Asynchronous Correlation Value:");
            SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", AsynchronousCorrelationValue, 0,AsynchronousCorrelationValue != null ? (AsynchronousCorrelationValue).Length : 0);
            }
            // Uses operation code 39, and the item is cast to TElKMIPHashResponse to set Data and
            // CorrelationValue.
            Item = _this.FResponseMessage.AddBatchItem(39, ResultStatus);
            _this.FResponseMessage[Item].UniqueID = UniqueID;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPHashResponse).Data = Data;
            (_this.FResponseMessage[Item] as SBKMIPOperations.TElKMIPHashResponse).CorrelationValue = CorrelationValue;
            // Skipped when MessageExtension is null, as in every method here.
            if(MessageExtension != null)
              _this.FResponseMessage[Item].MessageExtension = MessageExtension;
            _this.FResponseMessage[Item].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // Last step of the sequence: the hash item stays in FResponseMessage only if IsSet
            // returns true. Otherwise it is removed and EElKMIPError is raised with the shared
            // message text.
            if(!_this.FResponseMessage[Item].IsSet())
            {
              _this.FResponseMessage.RemoveBatchItem(Item);
              throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
        }
  
}
}
