namespace SBTrustedListCore
{
    /// <summary>
    /// Represents a collection of services of a trust service provider.
    /// </summary>
    public class TElTSLTSPServices : TElTSLNode 
    {
        protected internal SBLists.ArrayList FServices;

        protected internal void ClearServices()
        {
            // Every service is owned by the collection and is freed here, not only removed.
            for (var  i = 0; i <= FServices.Count - 1; i++)
            {
                (FServices[(int) (i)] as TElTSLTSPService).Free();
                // The slot is cleared as soon as its object is freed, so the list never holds a
                // freed service until Clear runs.
                FServices[(int) (i)] = null;
            }

            FServices.Clear();
        }

        protected internal int GetCount()
        {
            int  result = FServices.Count;
            return result;
        }

        protected internal TElTSLTSPService GetTSPService(int Index)
        {
            TElTSLTSPService  result = default(TElTSLTSPService);
            // Negative indexes and indexes equal to Count are both rejected with an EElTSLError
            // instead of a list exception.
            if (Index >= 0 && Index < Count)
            {
                result = FServices[(int) (Index)] as TElTSLTSPService;
            }
            else
            {
                throw new EElTSLError(741379,"Index out of bounds ({0}).", new object[]{Index});
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of the TElTSLTSPServices class.
        /// </summary>
        public TElTSLTSPServices() : this("TSPServices")
        {
        }

        /// <summary>
        /// Creates an instance of the TElTSLTSPServices class.
        /// </summary>
        /// <param name="AXMLName">
        /// The name of the element as it should appear in the resulting XML document.
        /// </param>
        public TElTSLTSPServices(string AXMLName) : base(AXMLName)
        {
            FServices = new SBLists.ArrayList();
        }

        public override void Destroy()
        {
            // Items are freed while the list still exists, then the list itself; FreeAndNil leaves
            // the field null.
            ClearServices();
            object o__R0;
            o__R0 = FServices;
            SBUtils.__Global.FreeAndNil(ref o__R0);
            FServices = (SBLists.ArrayList)o__R0;
            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            // Checked before anything is cleared, so a wrong source type leaves this collection
            // unchanged.
            if (!(Source is TElTSLTSPServices))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);
            ClearServices();
            TElTSLTSPServices  src = Source as TElTSLTSPServices;
            TElTSLTSPService  svc;
            // Deep copy: each service is a new object, so the source and this collection can be
            // edited or freed independently.
            for (var  i = 0; i <= src.Count - 1; i++)
            {
                svc = new TElTSLTSPService();
                svc.Assign(src[(int) (i)] );
                FServices.Add(svc);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearServices();
        }

        public override bool IsEmpty()
        {
            // Only the services are counted; whatever the base node holds does not make the
            // collection non-empty.
            bool  result = FServices.Count == 0;
            return result;
        }

        /// <summary>
        /// Adds a new TSPService to the collection.
        /// </summary>
        /// <returns>
        /// The index of the TSPService that has been added.
        /// </returns>
        public int Add()
        {
            // The new service is empty and owned by the collection; fill it in through the
            // returned index.
            int  result = FServices.Add(new TElTSLTSPService());
            return result;
        }

        /// <summary>
        /// Adds an existing TSPService to the collection.
        /// </summary>
        /// <param name="Service">
        /// The service to add.
        /// The structure should be filled in by the caller beforehand.
        /// </param>
        /// <returns>
        /// The index of the service that has been added.
        /// </returns>
        public int Add(TElTSLTSPService Service)
        {
            int  result = default(int);
            // A null service is not stored; the caller gets -1 instead of an exception.
            if (Service == null)
            {
                result = -1;
                return result;
            }

            // Overwrites any element name the caller set, so a saved service is written as
            // TSPService, the only child name LoadFromXML picks up again.
            Service.FXMLName = "TSPService";
            // From here the collection owns the service: Delete, Clear and Destroy call Free on
            // it, so the caller must not free it or use it after removal.
            result = FServices.Add(Service);
            return result;
        }

        public void Insert(int Index, TElTSLTSPService Service)
        {
            FServices.Insert(Index, Service);
        }

        /// <summary>
        /// Deletes a TSPService from the collection.
        /// </summary>
        /// <param name="Index">
        /// The index of the TSPService to delete.
        /// </param>
        public void Delete(int Index)
        {
            if (Index >= 0 && Index < Count)
            {
                (FServices[(int) (Index)] as TElTSLTSPService).Free();
                FServices.RemoveAt(Index);
            }
            else
            {
                throw new EElTSLError(741379,"Index out of bounds ({0}).", new object[]{Index});
            }
        }

        /// <summary>
        /// Loads TSPServices from XML.
        /// </summary>
        /// <param name="Element">
        /// The XML element to load the data from.
        /// </param>
        /// <param name="ATSLVersion">
        /// The version of the trusted list.
        /// Different versions contain different fields in TSPService.
        /// </param>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
        {
            base.LoadFromXML(Element, ATSLVersion);
            {
                TElTSLTSPService svc;
                // Existing services are kept, so loaded ones are appended after them. Only direct
                // child elements with local name TSPService count; the namespace prefix is ignored
                // and text, comments and other elements are skipped.
                for (var  n = Element.FirstChild; n != null; n = n.NextSibling)
                {
                    if (n.NodeType == SBXMLCore.TSBXMLNodeType.ntElement && n.LocalName == "TSPService")
                    {
                        svc = new TElTSLTSPService();
                        try
                        {
                            svc.LoadFromXML(n as SBXMLCore.TElXMLDOMElement, ATSLVersion);
                            // Added only after a successful load, so a service that fails to parse
                            // never enters the list.
                            FServices.Add(svc);
                        }
                        catch (System.Exception)
                        {
                            object o__R1;
                            o__R1 = svc;
                            // The half-loaded service is freed and the error rethrown; services
                            // loaded from earlier siblings stay in the collection.
                            SBUtils.__Global.FreeAndNil(ref o__R1);
                            svc = (TElTSLTSPService)o__R1;
                            throw;
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Saves the TSPServices into an XML document.
        /// </summary>
        /// <param name="Document">
        /// The XML document to save the data to.
        /// </param>
        /// <param name="Formatter">
        /// The converter to use for converting the element data to text.
        /// </param>
        /// <returns>
        /// An XML element that contains the data.
        /// </returns>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement  result = base.SaveToXML(Document, Formatter);
            {
                int  i;
                TElTSLTSPService  svc;
                for (i = 0; i <= FServices.Count - 1; i++)
                {
                    svc = FServices[(int) (i)] as TElTSLTSPService;
                    // Each child is written with the collection's version, whatever version it was
                    // loaded or created with.
                    svc.FTSLVersion = FTSLVersion;
                    SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, svc, Document);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the number of services in the collection.
        /// </summary>
        public int Count
        {
            get {
                int  result = GetCount();
                return result;
            }

        }

        /// <summary>
        /// Accesses a TSPService object by its index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("TSPServices")]
        public TElTSLTSPService this [int Index]
        {
            get { return GetTSPService(Index); }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// One shared instance per type, created by the static constructor, lets a node of this
        /// type be built by element name through CreateInstance.
        /// </summary>
        public new class MetaClass : TElTSLNode.MetaClass
        {
            protected internal MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public static readonly MetaClass Instance;

            public override System.Type ActualType()
            {
                return typeof(TElTSLTSPServices);
            }

            public object CreateInstance()
            {
                return new TElTSLTSPServices();
            }

            public override object CreateInstance(string AXMLName)
            {
                return new TElTSLTSPServices(AXMLName);
            }
        }
    }

    // 0 or more service digital Identities
    public class TElTSLDigitalIdentityList : TElTSLNode 
    {
        protected internal SBLists.ArrayList FIdentities;

        protected internal void ClearDigitalIdentities()
        {
            // Every identity is owned by the list and is freed here, not only removed.
            for (var  i = 0; i <= FIdentities.Count - 1; i++)
            {
                (FIdentities[(int) (i)] as TElTSLDigitalIdentity).Free();
                FIdentities[(int) (i)] = null;
            }

            FIdentities.Clear();
        }

        protected internal int GetCount()
        {
            int  result = FIdentities.Count;
            return result;
        }

        protected internal TElTSLDigitalIdentity GetDigitalIdentity(int Index)
        {
            TElTSLDigitalIdentity  result = default(TElTSLDigitalIdentity);
            // Negative indexes and indexes equal to Count are both rejected with an EElTSLError
            // instead of a list exception.
            if (Index >= 0 && Index < Count)
            {
                result = FIdentities[(int) (Index)] as TElTSLDigitalIdentity;
            }
            else
            {
                throw new EElTSLError(741379,"Index out of bounds ({0}).", new object[]{Index});
            }

            return result;
        }

        public TElTSLDigitalIdentityList() : this("ServiceDigitalIdentity")
        {
        }

        public TElTSLDigitalIdentityList(string AXMLName) : base(AXMLName)
        {
            FIdentities = new SBLists.ArrayList();
        }

        public override void Destroy()
        {
            // Items are freed while the list still exists, then the list itself; FreeAndNil leaves
            // the field null.
            ClearDigitalIdentities();
            object o__R0;
            o__R0 = FIdentities;
            SBUtils.__Global.FreeAndNil(ref o__R0);
            FIdentities = (SBLists.ArrayList)o__R0;
            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            // Checked before anything is cleared, so a wrong source type leaves this list
            // unchanged.
            if (!(Source is TElTSLDigitalIdentityList))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);
            ClearDigitalIdentities();
            TElTSLDigitalIdentityList  src = Source as TElTSLDigitalIdentityList;
            TElTSLDigitalIdentity  newIdentity;
            // Deep copy: each identity is a new object, so the source and this list can be edited
            // or freed independently.
            for (var  i = 0; i <= src.Count - 1; i++)
            {
                newIdentity = new TElTSLDigitalIdentity();
                newIdentity.Assign(src[(int) (i)] );
                FIdentities.Add(newIdentity);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearDigitalIdentities();
        }

        public override bool IsEmpty()
        {
            // Only the identities are counted; whatever the base node holds does not make the list
            // non-empty.
            bool  result = FIdentities.Count == 0;
            return result;
        }

        /// <summary>
        /// Adds a new TSLDigitalIdentity structure to the list.
        /// </summary>
        /// <returns>
        /// The index of the TSLDigitalIdentity that has been added.
        /// </returns>
        public int Add()
        {
            // The new identity is empty and owned by the list; fill it in through the returned
            // index.
            int  result = FIdentities.Add(new TElTSLDigitalIdentity());
            return result;
        }

        /// <summary>
        /// Adds a TElTSLDigitalIdentity object to the list.
        /// </summary>
        /// <param name="DigitalId">
        /// The TSLDigitalIdentity object to add.
        /// </param>
        /// <returns>
        /// The index of the TSLDigitalIdentity structure that has been added.
        /// </returns>
        public int Add(TElTSLDigitalIdentity DigitalId)
        {
            int  result = default(int);
            // A null identity is not stored; the caller gets -1 instead of an exception.
            if (DigitalId == null)
            {
                result = -1;
                return result;
            }

            // Overwrites any element name the caller set, so a saved identity is written as
            // DigitalId, the only child name LoadFromXML picks up again.
            DigitalId.FXMLName = "DigitalId";
            // From here the list owns the identity: Delete, Clear and Destroy call Free on it, so
            // the caller must not free it or use it after removal.
            result = FIdentities.Add(DigitalId);
            return result;
        }

        public void Insert(int Index, TElTSLDigitalIdentity DigitalId)
        {
            FIdentities.Insert(Index, DigitalId);
        }

        /// <summary>
        /// Deletes an TSLDigitalIdentity from the collection.
        /// </summary>
        /// <param name="Index">
        /// The index of the TSLDigitalIdentity to delete.
        /// </param>
        public void Delete(int Index)
        {
            if (Index >= 0 && Index < Count)
            {
                (FIdentities[(int) (Index)] as TElTSLDigitalIdentity).Free();
                FIdentities.RemoveAt(Index);
            }
            else
            {
                throw new EElTSLError(741379,"Index out of bounds ({0}).", new object[]{Index});
            }
        }

        /// <summary>
        /// Loads the identities from XML.
        /// </summary>
        /// <param name="Element">
        /// The XML element containing the list of identities.
        /// </param>
        /// <param name="ATSLVersion">
        /// The version of the trusted list.
        /// Different versions contain different fields.
        /// </param>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
        {
            base.LoadFromXML(Element, ATSLVersion);
            // Existing identities are kept, so loaded ones are appended after them. Only direct
            // child elements with local name DigitalId count, whatever their namespace prefix.
            for (var  n = Element.FirstChild; n != null; n = n.NextSibling)
            {
                if (n.NodeType == SBXMLCore.TSBXMLNodeType.ntElement && n.LocalName == "DigitalId")
                {
                    TElTSLDigitalIdentity  Identity = new TElTSLDigitalIdentity();
                    try
                    {
                        Identity.LoadFromXML(n as SBXMLCore.TElXMLDOMElement, ATSLVersion);
                        FIdentities.Add(Identity);
                    }
                    catch (System.Exception)
                    {
                        object o__R1;
                        o__R1 = Identity;
                        // The half-loaded identity is freed and the error rethrown; identities
                        // loaded from earlier siblings stay in the list.
                        SBUtils.__Global.FreeAndNil(ref o__R1);
                        Identity = (TElTSLDigitalIdentity)o__R1;
                        throw;
                    }

                }

            }
        }

        /// <summary>
        /// Saves the list of identities to an XML document.
        /// </summary>
        /// <param name="Document">
        /// The XML document to save the data to.
        /// </param>
        /// <param name="Formatter">
        /// The converter to use when converting the element data to text.
        /// </param>
        /// <returns>
        /// An XML element that contains the saved data.
        /// </returns>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement  result = base.SaveToXML(Document, Formatter);
            {
                int  i;
                TElTSLDigitalIdentity  Identity;
                for (i = 0; i <= FIdentities.Count - 1; i++)
                {
                    Identity = FIdentities[(int) (i)] as TElTSLDigitalIdentity;
                    // Each identity is written with the list's version, whatever version it was
                    // loaded or created with.
                    Identity.FTSLVersion = FTSLVersion;
                    SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, Identity, Document);
                }
            }

            return result;
        }

        /// <summary>
        /// Verifies if any identity in the collection contains the certificate specified.
        /// </summary>
        /// <param name="Cert">
        /// The certificate to check for.
        /// </param>
        /// <returns>
        /// True if one of the identities contains the certificate specified, false otherwise.
        /// </returns>
        public bool IsMatch(SBX509.TElX509Certificate Cert)
        {
            bool  result;
            {
                int  i;
                TElTSLDigitalIdentity  Identity;
                for (i = 0; i <= FIdentities.Count - 1; i++)
                {
                    Identity = FIdentities[(int) (i)] as TElTSLDigitalIdentity;
                    // The first matching identity ends the search; an empty list gives false.
                    if (Identity.IsMatch(Cert))
                    {
                        result = true;
                        return result;
                    }

                }
            }

            result = false;
            return result;
        }

        /// <summary>
        /// Verifies if any identity in the collection contains the certificate specified.
        /// </summary>
        /// <param name="Lookup">
        /// The certificate lookup context containing the certificate to check for.
        /// </param>
        /// <returns>
        /// True if one of the identities contains the certificate specified, false otherwise.
        /// </returns>
        public bool IsMatch(SBCustomCertStorage.TElCertificateLookup Lookup)
        {
            bool  result;
            {
                int  i;
                TElTSLDigitalIdentity  Identity;
                for (i = 0; i <= FIdentities.Count - 1; i++)
                {
                    Identity = FIdentities[(int) (i)] as TElTSLDigitalIdentity;
                    // The first matching identity ends the search; an empty list gives false.
                    if (Identity.IsMatch(Lookup))
                    {
                        result = true;
                        return result;
                    }

                }
            }

            result = false;
            return result;
        }

        /// <summary>
        /// Checks if any of the identities in the collection can potentially vouch for the certificate specified.
        /// </summary>
        /// <param name="SubjectCert">
        /// The candidate subject certificate.
        /// </param>
        /// <returns>
        /// True if one of the identities is a potential issuer of the certificate specified, false otherwise.
        /// </returns>
        public bool IsIssued(SBX509.TElX509Certificate SubjectCert)
        {
            bool  result;
            {
                int  i;
                TElTSLDigitalIdentity  Identity;
                for (i = 0; i <= FIdentities.Count - 1; i++)
                {
                    Identity = FIdentities[(int) (i)] as TElTSLDigitalIdentity;
                    // True as soon as any identity could be the issuer; an empty list gives false.
                    if (Identity.IsIssued(SubjectCert))
                    {
                        result = true;
                        return result;
                    }

                }
            }

            result = false;
            return result;
        }

        /// <summary>
        /// Searches the collection for the first identity that is a potential issuer of the certificate specified.
        /// </summary>
        /// <param name="Cert">
        /// The subject certificate to find the issuer for.
        /// </param>
        /// <returns>
        /// An X.509 certificate of the first potential issuer in the collection or null if no such identity exists.
        /// </returns>
        public SBX509.TElX509Certificate FindCA(SBX509.TElX509Certificate Cert)
        {
            SBX509.TElX509Certificate  result = null;
            TElTSLDigitalIdentity  si;
            for (var  i = 0; i <= FIdentities.Count - 1; i++)
            {
                si = FIdentities[(int) (i)] as TElTSLDigitalIdentity;
                if (si.IsIssued(Cert))
                {
                    // If reading the certificate of a matching identity throws, that identity is
                    // skipped and the search goes on; the first readable one ends it. An empty
                    // list or no match gives null.
                    try
                    {
                        result = si.X509Certificate;
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }

                    break;
                }

            }

            return result;
        }

        /// <summary>
        /// Searches the collection for a certificate specified by the lookup context.
        /// </summary>
        /// <param name="Lookup">
        /// The certificate lookup context to search the identities for.
        /// </param>
        /// <returns>
        /// An X.509 certificate matching the lookup context.
        /// </returns>
        public SBX509.TElX509Certificate FindCertificate(SBCustomCertStorage.TElCertificateLookup Lookup)
        {
            SBX509.TElX509Certificate  result = null;
            TElTSLDigitalIdentity  Identity;
            for (var  i = 0; i <= FIdentities.Count - 1; i++)
            {
                Identity = FIdentities[(int) (i)] as TElTSLDigitalIdentity;
                if (Identity.IsMatch(Lookup))
                {
                    // If reading the certificate of a matching identity throws, that identity is
                    // skipped and the search goes on with the next match; with no readable match
                    // the result is null.
                    try
                    {
                        result = Identity.X509Certificate;
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }

                    break;
                }

            }

            return result;
        }

        /// <summary>
        /// Returns the number of identities in the collection.
        /// </summary>
        public int Count
        {
            get {
                int  result = GetCount();
                return result;
            }

        }

        /// <summary>
        /// Accesses the identities by their index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DigitalIdentities")]
        public TElTSLDigitalIdentity this [int Index]
        {
            get { return GetDigitalIdentity(Index); }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// One shared instance per type, created by the static constructor, lets a node of this
        /// type be built by element name through CreateInstance.
        /// </summary>
        public new class MetaClass : TElTSLNode.MetaClass
        {
            protected internal MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public static readonly MetaClass Instance;

            public override System.Type ActualType()
            {
                return typeof(TElTSLDigitalIdentityList);
            }

            public object CreateInstance()
            {
                return new TElTSLDigitalIdentityList();
            }

            public override object CreateInstance(string AXMLName)
            {
                return new TElTSLDigitalIdentityList(AXMLName);
            }
        }
    }
}
