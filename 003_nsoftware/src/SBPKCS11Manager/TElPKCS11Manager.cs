/*
 * Loads a PKCS#11 module from a library path, opens one session on a slot of that module, and
 * keeps a list of manager objects that stand for items on the token. Open must run before
 * OpenSession, AddObject or RemoveObject(int). Close ends the session and unloads the module, and
 * changing DLLName while open closes it too. Lookups and creation build PKCS#11 attribute
 * templates, pass native pointers to them through the proxy manager's C_ functions, and release
 * that memory and the pinned handles afterwards. Module notifications for the current session come
 * in through HandleNotification and are passed on to the OnNotification event.
 */
using System;
using System.Collections.Generic;
using SBPKCS11Base;
using SBPKCS11Common;
using System.Runtime.InteropServices;
using SBBaseClasses;
using SBLists;
using SBDynStruct;
namespace SBPKCS11Manager
{
    /** @brief The PKCS#11 manager wraps a HSM and operates objects in it (keys, certificates) */
    public partial class TElPKCS11Manager : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Set by Open and cleared by Close; its HLib and platform layout values are used by every
        /// native call in the class.
        /// </summary>
        protected internal SBPKCS11Base.TElPKCS11Module FModule;
        /// <summary>
        /// The single current session; OpenSession replaces it on success and CloseSession clears
        /// it to null.
        /// </summary>
        protected internal SBPKCS11Base.TElPKCS11SessionInfo FSession;
        /// <summary>
        /// Owned by the manager: ClearObjects frees each item, and Destroy frees the list itself.
        /// </summary>
        protected internal SBLists.ArrayList FObjects;
        protected internal bool FOpened;
        protected internal string FDLLName;
        protected internal SBPKCS11Base.TElPKCSNotifyEvent FOnNotification;
        /// <summary>
        /// Registered with the session's slot in OpenSession and removed again in CloseSession; its
        /// FOwner points back to this manager.
        /// </summary>
        protected internal TElPKCS11ConsumerManager FPKCS11Consumer;
        /// <summary>
        /// Bit flags that Open reads once when it loads the module, so a change made while open
        /// takes effect only at the next Open.
        /// </summary>
        protected internal System.Int32 FPKCS11Options;
        protected internal bool FTrySingleThreadedMode;
        protected internal System.Int32 FPlatformPointerSize;
        protected internal System.Int32 FPlatformLongIntSize;
        protected internal System.Int32 FPlatformAlignment;
        /// <summary>
        /// Normal (not pinned) handle to this instance, allocated by the constructor and freed at
        /// the end of Destroy.
        /// </summary>
        protected internal GCHandle gchSelf;
        /// <summary>
        /// Returns 0 at once for any session handle other than the current one. A zero event code
        /// is passed on as flag 1 and any other code as flag 0. The result is 1 only when a handler
        /// sets AbortOperation, so with no handler attached the result is always 0.
        /// </summary>
        protected internal System.UInt32 HandleNotification(System.UInt32 hSession, System.UInt32 aEvent)
        {
            bool AbortOperation = false;
            uint Remove = 0;
            System.UInt32 Result;
            Result = 0;
            if (hSession != FSession.Handle) {
                return Result;
            }
            if (aEvent == 0) {
                Remove = 1;
            } else {
                Remove = 0;
            }
            AbortOperation = false;
            this.DoNotification(FSession, Remove, ref AbortOperation);
            if (AbortOperation) {
                Result = 1;
            }
            return Result;
        }

        /// <summary>
        /// Virtual hook between HandleNotification and the event, so a subclass can react without
        /// attaching a handler.
        /// </summary>
        protected internal virtual void DoNotification(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation)
        {
            if (FOnNotification != null) {
                FOnNotification(this, SessionInfo, NotificationFlag, ref AbortOperation);
            }
        }
        /// <summary>
        /// Uses the two-call PKCS#11 pattern: the first C_GetAttributeValue asks only for the
        /// length, then a buffer of that size is allocated and a second call fills it. Example: a
        /// 20-byte value gives ulValueLen 20 after the first call, Result is sized to 20, and the
        /// second call writes the bytes into it.
        /// </summary>
        protected internal System.Byte[] GetObjectAttribute(uint hSession, uint hObject, uint Attribute)
        {
            System.Byte[] Result = default;
            uint RV = 0;
            TPKCS11Attribute Attr = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);

            TPKCS11Attribute DynAttr;
            System.IntPtr Ptr = default;
            SBDynStruct.TSBArrayPointer DAPtr = default;

            try {
                Attr._type = Attribute;
                Attr.ulValueLen = 0;
                // A null pValue makes the module report the needed length in ulValueLen instead of
                // copying data.
                Attr.pValue = SBDynStruct.__Global.NullPtr();
                Ptr = Attr.GetPointer();
                RV = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetAttributeValue(FModule.HLib, hSession, hObject, Ptr, 1);
                if (RV == 0) {
                    // Reads the length that the module wrote into the native structure back into
                    // the managed field.
                    Attr.Deserialize();
                    SBUtils.__Global.SetLength(ref Result, (System.Int32)(Attr.ulValueLen));
                    // A zero length skips the second call, so the result has no bytes.
                    if (((byte[])Result != null ? ((byte[])Result).Length : 0) > 0) {
                        DynAttr = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                        try {
                            DAPtr = SBDynStruct.__Global.GetArrayPtr(Result);
                            DynAttr._type = Attribute;
                            DynAttr.ulValueLen = Attr.ulValueLen;
                            // Points the template at Result's own storage, so the module writes
                            // straight into the returned array.
                            DynAttr.pValue = (IntPtr)DAPtr;
                            Ptr = DynAttr.GetPointer();
                            // Any error from the second call is handed to PKCS11CheckError; the
                            // first call's error goes there too, in the else branch.
                            SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 24, SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetAttributeValue(FModule.HLib, hSession, hObject, Ptr, 1));
                        }
                        finally {
                            object temp_DynAttr = DynAttr;
                            SBUtils.__Global.FreeAndNil(ref temp_DynAttr);
                            DynAttr = (TPKCS11Attribute)temp_DynAttr;
                            // The array pointer is released only after the native call has
                            // returned.
                            SBDynStruct.__Global.FreePointer(ref DAPtr);
                        }
                    }
                } else {
                    SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 24, RV);
                }
            }
            finally
            {
                object temp_Attr = Attr;
                SBUtils.__Global.FreeAndNil(ref temp_Attr);
                Attr = (TPKCS11Attribute)temp_Attr;
            }
            return Result;
        }

        /// <summary>
        /// Looks up the first object whose class and CKA_ID both match and returns its handle, or 0
        /// when nothing matches. The template has two entries: attribute 0 (CKA_CLASS) and 258
        /// (CKA_ID).
        /// </summary>
        protected internal uint GetObjectByID(uint hSession, uint ObjectClass, byte[] ID)
        {
            uint Result = 0;
            SBPKCS11Common.TPKCS11Attribute[] Attributes = null;
            SBPKCS11Base.TElAttributes AttributesObj;
            IntPtr AttrPtr;
            SBDynStruct.TSBArrayPointer IDPtr;
            uint RV = 0;
            uint hObject = 0;
            uint Cnt = 0;
            GCHandle Handle;
            object temp_Attributes;

            temp_Attributes = Attributes;
            SBUtils.__Global.SetLength(ref temp_Attributes, 2);
            Attributes = (SBPKCS11Common.TPKCS11Attribute[])temp_Attributes;
            Attributes[0] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
            Attributes[0]._type = 0;
            Attributes[0].ulValueLen = 4;
            // The class value is boxed and pinned so its address stays fixed while
            // C_FindObjectsInit reads the 4 bytes behind it.
            Handle = GCHandle.Alloc(ObjectClass, GCHandleType.Pinned);
            Attributes[0].pValue = Handle.AddrOfPinnedObject();
            IDPtr = SBDynStruct.__Global.GetArrayPtr(ID);
            Attributes[1] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
            Attributes[1]._type = 258;

            // A null ID gives a zero-length ID attribute.
            Attributes[1].ulValueLen = ((byte[])ID != null ? (uint)((byte[])ID).Length : 0);
            Attributes[1].pValue = (IntPtr)IDPtr;
            AttributesObj = new TElAttributes(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode, Attributes);
            try {

                AttrPtr = AttributesObj.GetPointer();
                RV = SBPKCS11Base.__Global.PKCS11ProxyManager.C_FindObjectsInit(FModule.HLib, hSession, AttrPtr, 2);
            }
            finally {
                // The template memory and the pinned handle are released as soon as
                // C_FindObjectsInit has returned, before C_FindObjects runs.
                temp_Attributes = Attributes;
                SBUtils.__Global.FreeAndNil(ref temp_Attributes);
                Attributes = (SBPKCS11Common.TPKCS11Attribute[])temp_Attributes;
                SBDynStruct.__Global.FreePointer(ref IDPtr);
                Handle.Free();
            }

            if (RV == 0) {
                // Asks for at most one handle; Cnt stays 0 when there is no match.
                RV = SBPKCS11Base.__Global.PKCS11ProxyManager.C_FindObjects(FModule.HLib, hSession, ref hObject, 1, ref Cnt);
                if (RV == 0 && Cnt > 0)
                {
                    Result = hObject;
                }
                else
                {
                    Result = 0;
                }
                // Ends the search in both the found and not-found cases so the session can start
                // another search; its return value is not checked.
                SBPKCS11Base.__Global.PKCS11ProxyManager.C_FindObjectsFinal(FModule.HLib, hSession);
                return Result;
            } else {
                // Results 18 and 19 (CKR_ATTRIBUTE_TYPE_INVALID and CKR_ATTRIBUTE_VALUE_INVALID)
                // return 0 without going through the error check.
                if (RV != 18 && RV != 19) {
                    SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 26, RV);
                }
                Result = 0;
            }
            return Result;
        }

        /// <summary>
        /// Same search as GetObjectByID with a third template entry, 257 (CKA_SUBJECT), so class,
        /// ID and subject must all match. Null ID or Subject arrays become zero-length attributes.
        /// </summary>
        protected internal System.UInt32 GetObjectBySubjectID(uint hSession, uint ObjectClass, byte[] Subject, byte[] ID)
        {
            System.UInt32 Result = 0;
            SBPKCS11Common.TPKCS11Attribute[] Attributes = null;
            SBPKCS11Base.TElAttributes AttributesObj;
            IntPtr AttrPtr;
            SBDynStruct.TSBArrayPointer IDPtr, SubjectPtr;
            System.UInt32 hObject, Cnt;
            uint RV;

            hObject = 0;
            Cnt = 0;
            RV = 0;
            GCHandle Handle;
            object temp_Attributes;

            temp_Attributes = Attributes;
            SBUtils.__Global.SetLength(ref temp_Attributes, 3);
            Attributes = (SBPKCS11Common.TPKCS11Attribute[])temp_Attributes;
            Attributes[0] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
            Attributes[0]._type = 0;
            Attributes[0].ulValueLen = 4;
            Handle = GCHandle.Alloc((uint)ObjectClass, GCHandleType.Pinned);
            Attributes[0].pValue = Handle.AddrOfPinnedObject();

            Attributes[1] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
            Attributes[1]._type = 258;

            Attributes[1].ulValueLen = ((byte[])ID != null ? (uint)((byte[])ID).Length : 0);
            IDPtr = SBDynStruct.__Global.GetArrayPtr(ID);
            Attributes[1].pValue = (IntPtr)IDPtr;

            Attributes[2] = new TPKCS11Attribute(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
            Attributes[2]._type = 257;

            Attributes[2].ulValueLen = ((byte[])Subject != null ? (uint)((byte[])Subject).Length : 0);
            SubjectPtr = SBDynStruct.__Global.GetArrayPtr(Subject);
            Attributes[2].pValue = (IntPtr)SubjectPtr;

            AttributesObj = new TElAttributes(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode, Attributes);
            try {

                AttrPtr = AttributesObj.GetPointer();
                RV = SBPKCS11Base.__Global.PKCS11ProxyManager.C_FindObjectsInit(FModule.HLib, hSession, AttrPtr, 3);
            }
            finally {
                // Here the wrapper object is freed together with the ID and subject pointers and
                // the pinned class value, once the search has started.
                object temp_AttributesObj = AttributesObj;
                SBUtils.__Global.FreeAndNil(ref temp_AttributesObj);
                AttributesObj = (SBPKCS11Base.TElAttributes)temp_AttributesObj;
                SBDynStruct.__Global.FreePointer(ref IDPtr);
                SBDynStruct.__Global.FreePointer(ref SubjectPtr);
                Handle.Free();
            }

            if (RV == 0)
            {
                RV = SBPKCS11Base.__Global.PKCS11ProxyManager.C_FindObjects(FModule.HLib, hSession, ref hObject, 1, ref Cnt);
                if (RV == 0 && Cnt > 0)
                {
                    Result = hObject;
                }
                else
                {
                    Result = 0;
                }
                SBPKCS11Base.__Global.PKCS11ProxyManager.C_FindObjectsFinal(FModule.HLib, hSession);
                return Result;
            } else {
                // Results 18 and 19 give 0 here as well; other failures go to PKCS11CheckError.
                if (RV != 18 && RV != 19) {
                    SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 26, RV);
                }
                Result = 0;
            }
            return Result;
        }
        /// <summary>
        /// Reads attribute 258 (CKA_ID) through GetObjectAttribute, so it follows the same rules
        /// for length, errors and empty values.
        /// </summary>
        protected internal System.Byte[] GetObjectID(uint hSession, uint hObject)
        {
            TElPKCS11Manager Self = this;
            System.Byte[] Result = default;

            Result = Self.GetObjectAttribute(hSession, hObject, 258);
            return Result;
        }

        /// <summary>
        /// Frees items from the end of the list first, removing each entry only after it has been
        /// freed, until Count is 0.
        /// </summary>
        protected internal void ClearObjects()
        {
            while (FObjects.Count > 0) {
                TElPKCS11ManagerObject oa = FObjects[FObjects.Count - 1] as TElPKCS11ManagerObject;
                object temp_oa = oa;
                SBUtils.__Global.FreeAndNil(ref temp_oa);
                oa = (TElPKCS11ManagerObject)temp_oa;
                FObjects.RemoveAt(FObjects.Count - 1);
            }
        }

        protected internal void AllocateHandle()
        {
            gchSelf = GCHandle.Alloc(this);
        }

        protected internal void DeallocateHandle()
        {
            gchSelf.Free();
        }
        /// <summary>
        /// Setting the same value does nothing. A different value closes an open module first, so
        /// the next Open loads the new library; the manager is not reopened here.
        /// </summary>
        protected internal void SetDLLName(System.String _value)
        {
            TElPKCS11Manager Self = this;
            if (FDLLName != _value) {
                if (FOpened) {
                    Self.Close();
                }
                FDLLName = _value;
            }
        }

        protected internal System.Int32 GetCount()
        {
            System.Int32 Result = default;
            Result = FObjects.Count;
            return Result;
        }

        /// <summary>
        /// The as cast yields null for an item of another type; an out-of-range index is left to
        /// ArrayList.
        /// </summary>
        protected internal TElPKCS11ManagerObject GetObjects(System.Int32 Index)
        {
            TElPKCS11ManagerObject Result = default;
            Result = FObjects[Index] as TElPKCS11ManagerObject;
            return Result;
        }
        /// <summary>
        /// Defaults are alignment 1, long size 4, pointer size from IntPtr.Size (8 in a 64-bit
        /// process) and TrySingleThreadedMode true. These are only passed to the module loader
        /// later, by Open.
        /// </summary>
        public TElPKCS11Manager(SBBaseClasses.Component Owner)
        {
            TElPKCS11Manager Self = this;
            FObjects = new SBLists.ArrayList();
            Self.AllocateHandle();
            FPKCS11Consumer = new TElPKCS11ConsumerManager();
            FPKCS11Consumer.FOwner = this;
            FPKCS11Options = 0;
            FTrySingleThreadedMode = true;
            FPlatformAlignment = 1;
            FPlatformPointerSize = System.IntPtr.Size;
            FPlatformLongIntSize = 4;
        }
        public TElPKCS11Manager() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// Close runs first because CloseSession must still reach FPKCS11Consumer to unregister it
        /// from the slot. The handle to this instance is freed last, just before the base
        /// destructor.
        /// </summary>
        public override void Destroy()
        {
            TElPKCS11Manager Self = this;
            Self.Close();
            object temp_FPKCS11Consumer = FPKCS11Consumer;
            SBUtils.__Global.FreeAndNil(ref temp_FPKCS11Consumer);
            FPKCS11Consumer = (TElPKCS11ConsumerManager)temp_FPKCS11Consumer;
            object temp_FObjects = FObjects;
            SBUtils.__Global.FreeAndNil(ref temp_FObjects);
            FObjects = (SBLists.ArrayList)temp_FObjects;
            Self.DeallocateHandle();
            base.Destroy();
        }
        /** @brief Closes access to the PKCS#11 storage. */
        public void Close()
        {
            TElPKCS11Manager Self = this;
            // Does nothing when not opened, so it can be called more than once.
            if (FOpened) {
                // CloseSession must run before the module is unloaded, because it uses FModule to
                // close the session.
                Self.CloseSession();
                SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
                FModule = null;
                FOpened = false;
            }
        }
        /** @brief Opens access to a PKCS#11 storage. */
        public void Open()
        {
            TElPKCS11Manager Self = this;
            TSBPKCS11ProcAccess PPA = default;
            // The license check runs before the FOpened test, so a repeated Open still checks the
            // license.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1)) {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            if (FOpened) {
                return;
            }
            // Both a null and an empty DLLName count as missing.
            if (((string)FDLLName != null ? ((string)FDLLName).Length : 0) == 0) {
                throw new EPKCS11ManagerError("No PKCS#11 provider DLL has been specified");
            }
            // Bit 256 of PKCS11Options selects ppaGetProcAddress; otherwise ppaAuto is used.
            if ((256 & Self.PKCS11Options) == 256) {
                PPA = TSBPKCS11ProcAccess.ppaGetProcAddress;
            } else {
                PPA = TSBPKCS11ProcAccess.ppaAuto;
            }
            // Bits 1, 4, 64, 16384 and 512 of PKCS11Options are each turned into one boolean
            // argument of LoadModule, together with this manager's platform sizes.
            FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLName, PPA, TSBPKCS11ThreadingMode.ptmDefault, (1 & Self.PKCS11Options) == 1, false, (4 & Self.PKCS11Options) == 4, (SBPKCS11Base.TElPKCS11NSSParams)null, (64 & Self.PKCS11Options) == 64, (16384 & Self.PKCS11Options) == 16384, FPlatformPointerSize, FPlatformLongIntSize, FPlatformAlignment, (512 & Self.PKCS11Options) == 512, false);
            FOpened = true;
        }
        /** @brief Opens a session on the given PKCS#11 device.
         * @return Abstraction of the opened session. */
        public SBPKCS11Base.TElPKCS11SessionInfo OpenSession(System.Int32 SlotIndex, bool ReadOnly)
        {
            TElPKCS11Manager Self = this;
            SBPKCS11Base.TElPKCS11SessionInfo Result = default;

            // Needs a prior Open; otherwise throws with code 88104, like CloseSession and
            // RemoveObject(int).
            if (!FOpened) {
                throw new EPKCS11ManagerError(88104, "PKCS#11 storage is not opened");
            }
            Result = FModule.OpenSession(SlotIndex, ReadOnly, FPKCS11Consumer);

            // FSession is replaced and the consumer is registered with the slot only when the
            // module returns a session.
            if (Result != null) {
                FSession = Result;
                FSession.Slot.AddConsumer(FPKCS11Consumer);
            }
            // RefreshObjects runs even when no session was returned. Its exception is rethrown
            // only if DefaultExceptionHandler returns true; otherwise the session is still
            // returned.
            try {
                Self.RefreshObjects();
            } catch (System.Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
                    throw;
                }
            }
            return Result;
        }
        /** @brief Closes the session on the provided PKCS#11 device.*/
        public void CloseSession()
        {
            if (!FOpened) {
                throw new EPKCS11ManagerError(88104, "PKCS#11 storage is not opened");
            }
            // With no current session this only returns. Otherwise the consumer is removed from
            // the slot before the module closes the session.
            if (FSession != null) {
                FSession.Slot.RemoveConsumer(FPKCS11Consumer);
                FModule.CloseSession(FSession);
                FSession = null;
            }
        }
        /** @brief Returns the index of the given item in the Objects collection. Returns -1 if the item is not found. */
        public System.Int32 IndexOfObject(System.UInt32 Handle)
        {
            System.Int32 Result = default;
            System.Int32 i = default;
            Result = -1;
            {
                System.Int32 _stop = FObjects.Count - 1;
                i = 0;
                if (i <= _stop) do {
                        if ((FObjects[i] as TElPKCS11ManagerObject).Handle == Handle) {
                            Result = i;
                            return Result;
                        }
                    } while (i++ != _stop);
            }
            return Result;
        }
        /** @brief Returns the index of the given item in the Objects collection. Returns -1 if the item is not found. */
        public System.Int32 IndexOfObject(TElPKCS11ManagerObject AnObject)
        {
            System.Int32 Result = default;
            System.Int32 i = default;
            Result = -1;
            {
                System.Int32 _stop = FObjects.Count - 1;
                i = 0;
                if (i <= _stop) do {
                        if (object.ReferenceEquals(FObjects[i], AnObject)) {
                            Result = i;
                            return Result;
                        }
                    } while (i++ != _stop);
            }
            return Result;
        }
        /** @brief Destroys the object identified by the given handle on the device. */
        public void RemoveObject(System.UInt32 Handle)
        {
            // Destroys the object on the token through the current session; the matching entry in
            // FObjects is not removed here. FOpened is not checked, so this needs an open module
            // and a current session.
            SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 22, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DestroyObject(FModule.HLib, FSession.Handle, Handle));
        }
        /** @brief Destroys the given object on the device. Does nothing if the object is null or has no handle. */
        public void RemoveObject(TElPKCS11ManagerObject AnObject)
        {
            TElPKCS11Manager Self = this;
            // A zero handle is treated as an object that does not exist on the device.
            if (AnObject == null || AnObject.Handle == 0) {
                return;
            }
            Self.RemoveObject(AnObject.Handle);
        }
        /** @brief Destroys the object at the given Index on the device. */
        public void RemoveObject(int Index)
        {
            TElPKCS11Manager Self = this;
            if (!FOpened) {
                throw new EPKCS11ManagerError(88104, "PKCS#11 storage is not opened");
            }
            // Valid indices run from 0 to Count - 1; outside that range it throws with the same
            // code 88104.
            if (Index < 0 || Index > FObjects.Count - 1) {
                throw new EPKCS11ManagerError(88104, "Index out of bounds");
            }
            // Only the device object is destroyed; the list entry stays at Index.
            Self.RemoveObject((FObjects[Index] as TElPKCS11ManagerObject).Handle);
        }
        /** @brief Creates a data object on the device and adds it to the object collection. Returns false for objects that are not data objects. */
        public bool AddObject(TElPKCS11ManagerObject AnObject)
        {
            // Only TElPKCS11ManagerDataObject instances are created; any other type returns false
            // with no native call.
            bool Result = default;
            TPKCS11Attribute[] Attr = null;
            SBPKCS11Base.TElAttributes Attrs;
            IntPtr Ptr;
            System.UInt32 Index;
            byte ValClass;
            byte[] Value;
            byte[] ValApp;
            byte[] Val = null;
            int ValLen;
            System.UInt32 ObjectHandle = 0;
            GCHandle ValAppHandle, ValHandle;

            Result = false;
            if (AnObject is TElPKCS11ManagerDataObject)
            {
                // Starts an empty template; PKCS11AddAttribute grows it one attribute at a time.
                Attr = new SBPKCS11Common.TPKCS11Attribute[] {};
                // Value 1 for the 1-byte attribute 1 (CKA_TOKEN).
                ValClass = (byte)1;
                // Value 0 for attribute 0 (CKA_CLASS), passed as 4 bytes.
                Index = 0;
                // Every value is pinned so the addresses stored in the template stay valid until
                // C_CreateObject has returned.
                var StructuredHandle = GCHandle.Alloc(Index, GCHandleType.Pinned);
                SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attr, 0, StructuredHandle.AddrOfPinnedObject(), 4, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                var StructuredHandle2 = GCHandle.Alloc(ValClass, GCHandleType.Pinned);
                SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attr, 1, StructuredHandle2.AddrOfPinnedObject(), 1, FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                // The label and application strings become attributes 3 (CKA_LABEL) and 16
                // (CKA_APPLICATION).
                Value = SBUtils.__Global.BytesOfString(((TElPKCS11ManagerDataObject)AnObject).Label_);
                var StructuredHandle3 = GCHandle.Alloc(Value, GCHandleType.Pinned);
                var StructuredHandle3Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Value, 0);
                SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attr, 3, StructuredHandle3Ptr, ((byte[])Value != null ? (System.UInt32)((byte[])Value).Length : 0), FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                ValApp = SBUtils.__Global.BytesOfString(((TElPKCS11ManagerDataObject)AnObject).Application);
                ValAppHandle = GCHandle.Alloc(ValApp, GCHandleType.Pinned);
                var ValAppHandlePtr = Marshal.UnsafeAddrOfPinnedArrayElement(ValApp, 0);
                SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attr, 16, ValAppHandlePtr, ((byte[])ValApp != null ? (System.UInt32)((byte[])ValApp).Length : 0), FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                // The value is copied into a new array Val, which is then pinned for attribute 17
                // (CKA_VALUE). A null Value gives length 0.
                ValLen = (((TElPKCS11ManagerDataObject)AnObject).Value != null ? ((TElPKCS11ManagerDataObject)AnObject).Value.Length : 0);
                SBUtils.__Global.SetLength(ref Val, ValLen);
                SBBufferUtils.__Global.SBMove(((TElPKCS11ManagerDataObject)AnObject).Value, 0, Val, 0, ValLen);
                ValHandle = GCHandle.Alloc(Val, GCHandleType.Pinned);
                var ValHandlePtr = Marshal.UnsafeAddrOfPinnedArrayElement(Val, 0);
                SBPKCS11Base.__Global.PKCS11AddAttribute(ref Attr, 17, ValHandlePtr, (System.UInt32)(ValLen), FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                Attrs = new SBPKCS11Base.TElAttributes(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode, Attr);
                try
                {
                    Ptr = Attrs.GetPointer();
                    // The template length passed is Attr.Length, which is 5 after the five
                    // PKCS11AddAttribute calls. The new handle comes back in ObjectHandle.
                    SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 20, SBPKCS11Base.__Global.PKCS11ProxyManager.C_CreateObject(FModule.HLib, FSession.Handle, Ptr, (System.UInt32)((Attr != null) ? (System.UInt32)Attr.Length : 0), ref ObjectHandle));
                }
                finally
                {
                    object temp_Attrs = Attrs;
                    SBUtils.__Global.FreeAndNil(ref temp_Attrs);
                    Attrs = (SBPKCS11Base.TElAttributes)temp_Attrs;
                }
                ((TElPKCS11ManagerDataObject)AnObject).FHandle = ObjectHandle;
                // The object gets its device handle before LoadProperties, and only then joins
                // FObjects.
                AnObject.LoadProperties();
                FObjects.Add(AnObject);
                // The pinned handles are freed only after the object has been created and loaded.
                StructuredHandle.Free();
                StructuredHandle2.Free();
                StructuredHandle3.Free();
                ValAppHandle.Free();
                ValHandle.Free();
                Result = true;
            }
            return Result;
        }
        /** @brief Returns the item at the given index */
        [System.Runtime.CompilerServices.IndexerName("Objects")]
        public TElPKCS11ManagerObject this[System.Int32 Index]
        {
            // Returns whatever GetObjects returns for Index.
            get
            {
                TElPKCS11Manager Self = this;
                return Self.GetObjects(Index);
            }
        }
        /** @brief The number of items in the object collection. */
        public System.Int32 Count
        {
            // Counts the list entries in FObjects, not a fresh query of the device.
            get
            {
                TElPKCS11Manager Self = this;
                return Self.GetCount();
            }
        }
        /** @brief Returns the P11Module. */
        public SBPKCS11Base.TElPKCS11Module Module
        {
            // Null until Open has run and again after Close.
            get
            {
                return FModule;
            }
        }
        /** @brief The library name. */
        public System.String DLLName
        {
            get
            {
                return FDLLName;
            }
            // Goes through SetDLLName, so changing the path can close an open module.
            set
            {
                TElPKCS11Manager Self = this;
                Self.SetDLLName(value);
            }
        }
        public System.Int32 PKCS11Options
        {
            get
            {
                return FPKCS11Options;
            }
            set
            {
                FPKCS11Options = value;
            }
        }
        public bool TrySingleThreadedMode
        {
            get
            {
                return FTrySingleThreadedMode;
            }
            set
            {
                FTrySingleThreadedMode = value;
            }
        }
        /// <summary>
        /// Like PlatformLongIntSize and PlatformAlignment, only passed on in Open; attribute
        /// structures are laid out with the loaded module's values.
        /// </summary>
        public System.Int32 PlatformPointerSize
        {
            get
            {
                return FPlatformPointerSize;
            }
            set
            {
                FPlatformPointerSize = value;
            }
        }
        public System.Int32 PlatformLongIntSize
        {
            get
            {
                return FPlatformLongIntSize;
            }
            set
            {
                FPlatformLongIntSize = value;
            }
        }
        public System.Int32 PlatformAlignment
        {
            get
            {
                return FPlatformAlignment;
            }
            set
            {
                FPlatformAlignment = value;
            }
        }
        public event SBPKCS11Base.TElPKCSNotifyEvent OnNotification {
            // Handlers are combined into one multicast delegate; DoNotification calls them in the
            // order they were added, passing the same AbortOperation by reference.
            add {
                FOnNotification = (TElPKCSNotifyEvent)global::System.Delegate.Combine(FOnNotification, value);
            }
            remove {
                FOnNotification = (TElPKCSNotifyEvent)global::System.Delegate.Remove(FOnNotification, value);
            }
        }
    }
}
