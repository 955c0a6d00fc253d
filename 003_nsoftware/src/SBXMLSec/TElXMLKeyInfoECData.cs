/*
 * Reads and writes an elliptic-curve public key inside a ds:KeyValue element, in one of two XML
 * layouts: the dsig11 ECKeyValue form (Base64 values, with a NamedCurve URI or ECParameters) or
 * the ecdsa ECDSAKeyValue form (text big integers typed by xsi:type, inside DomainParameters with
 * a NamedCurve URN or ExplicitParams). LoadFromXML clears the shared TElECKeyMaterial and fills it
 * from whichever layout is present. It also records the layout and the parameter choices in the
 * format and flag fields. SaveToXML reads those same fields and the key material to rebuild the
 * matching tree, so a load carries its layout choice over to a later save unless a caller changes
 * the properties in between. ReadFieldElementBytes and AppendFieldValue are the paired reader and
 * writer for single ecdsa field values, and PrimeNumberType picks the written form. SaveToXML
 * brackets each parent's children between TElXMLCustomFormatter.Push and Pop calls, and those
 * calls must stay balanced.
 */
using System;
using System.Security;
using System.Security.Cryptography;

using SBUtils;
using SBUtils.Unicode;
using SBStrUtils;
using SBBufferUtils;
using SBX509;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;
using SBStreams;
using SBFilters;
using SBXMLAC;
using SBXMLC14N;
using SBUtilStrings;
using SBSimpleBase64;
using SBStreamMapper;

namespace SBXMLSec
{
#pragma warning disable 1591

    /// <summary>
    /// Key-info data object for EC public keys. It owns one TElECKeyMaterial: the constructors
    /// create it, Destroy frees it, and ECKeyMaterial hands the same instance to callers.
    /// </summary>
    public class TElXMLKeyInfoECData : TElXMLKeyInfoAsymmetricData
    {
        /// <summary>
        /// Filled by LoadFromXML and read by SaveToXML. The getter returns this same instance, so
        /// changes made through it show up in the next save. It is null after Destroy.
        /// </summary>
        protected internal SBPublicKeyCrypto.TElECKeyMaterial FECKeyMaterial;
        /// <summary>
        /// Declared on the ECDSAKeyValue element on save, and used only by the ecdsa layout. The
        /// xsi:type values this class writes are fixed text starting with ecdsa: and do not follow
        /// this prefix.
        /// </summary>
        protected internal string FECDSAPrefix;
        /// <summary>
        /// Declared on the ECKeyValue element on save, and used only by the dsig11 layout.
        /// </summary>
        protected internal string FDSIG11Prefix;
        /// <summary>
        /// Layout selector. 1 makes SaveToXML write ECKeyValue, and any other value makes it write
        /// ECDSAKeyValue. LoadFromXML sets it to 1 or 0 from the element it found.
        /// </summary>
        protected internal short FKeyValueFormat;
        /// <summary>
        /// Form of the ecdsa field values written by AppendFieldValue. 0 writes PrimeFieldElemType,
        /// 1 writes CharTwoFieldElemType, and anything else makes the write throw 725766. The
        /// dsig11 layout ignores it, and LoadFromXML never sets it.
        /// </summary>
        protected internal short FPrimeNumberType;
        /// <summary>
        /// Read only by the ecdsa branch of SaveToXML, where false means no DomainParameters
        /// element is written. The dsig11 branch always writes either NamedCurve or ECParameters.
        /// </summary>
        protected internal Boolean FIncludeDomainParameters;
        /// <summary>
        /// When this is false and CurveOID is non-empty, a named curve is written. Otherwise
        /// explicit parameters are written, so an empty CurveOID forces explicit parameters even
        /// when this flag is false.
        /// </summary>
        protected internal Boolean FUseExplicitParameters;
        /// <summary>
        /// Fills FECKeyMaterial from a ds:KeyValue element. It tries the dsig11 ECKeyValue child
        /// first and the ecdsa ECDSAKeyValue child only when that is absent, and throws 725010 when
        /// neither exists. Missing children are skipped, so the matching key-material fields keep
        /// the state Clear left. Integer children that do not parse become 0 through StrToIntDef,
        /// and SaveToXML later treats 0 as absent, for example by dropping CoFactor.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMNode Element)
        {
            // Clear runs before any check, so a call that throws below has still cleared the key
            // material.
            FECKeyMaterial.Clear();
            if (Element == null)
            {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // Accepts only an element whose local name is KeyValue and whose namespace is the
            // xmldsig one or, failing that, whose prefix is ds. A ds-prefixed KeyValue passes even
            // with another namespace URI.
            if ((!(Element is TElXMLDOMElement) || (Element as TElXMLDOMElement).LocalName != "KeyValue") || (Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds"))
            {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
            }
            TElXMLDOMElement xKeyValue = null;
            TElXMLDOMElement xParameters = null;
            TElXMLDOMElement xCurve = null;
            TElXMLDOMElement xParams = null;
            TElXMLDOMElement xField = null;
            TElXMLDOMElement xElement = null;
            TElXMLDOMElement xBase = null;
            TElXMLDOMElement xPublicKey = null;
            // Local scratch buffer, reused for decoded values in both layouts and passed to
            // ReleaseArray at the end.
            byte[] FPublicData = SBUtils.__Global.EmptyArray();
            // Both flags start false and are set only when the document carries domain parameters.
            // They therefore describe what was read, not the constructor defaults.
            FIncludeDomainParameters = false;
            FUseExplicitParameters = false;
            // ECKeyValue is looked up in the dsig11 namespace. Its presence alone decides the
            // layout, and the ecdsa child is not consulted when it exists.
            xKeyValue = SBXMLUtils.__Global.FindChildElement(Element as TElXMLDOMElement, "ECKeyValue", "http://www.w3.org/2009/xmldsig11#", "dsig11");
            if (xKeyValue != null)
            {
                // Format 1 is recorded so that a later save writes ECKeyValue again.
                FKeyValueFormat = 1;
                xParameters = SBXMLUtils.__Global.FindChildElement(xKeyValue, "NamedCurve", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                if (xParameters != null)
                {
                    // The curve URN comes from the URI attribute. The trimmed text content is used
                    // only when that attribute is empty.
                    string sURN = xParameters["URI"];
                    if (SBStrUtils.__Global.StringIsEmpty(sURN))
                    {
                        sURN = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xParameters));
                    }
                    // A named curve counts as included domain parameters but not explicit ones. A
                    // save therefore takes the NamedCurve branch as long as CurveOID is not empty.
                    FIncludeDomainParameters = true;
                    FECKeyMaterial.CurveOID = __Global.URNStrToOID(sURN);
                }
                else
                {
                    // Without NamedCurve, explicit ECParameters are looked for. A KeyValue with
                    // neither leaves both flags false and supplies only the public key.
                    xElement = SBXMLUtils.__Global.FindChildElement(xKeyValue, "ECParameters", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                    if (xElement != null)
                    {
                        FIncludeDomainParameters = true;
                        FUseExplicitParameters = true;
                        // The basis children are tried in the order Prime, GnB, TnB, PnB, and the
                        // first one found decides the branch.
                        xField = SBXMLUtils.__Global.FindChildElement(xElement, "FieldID", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                        if (xField != null)
                        {
                            xParameters = SBXMLUtils.__Global.FindChildElement(xField, "Prime", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                            if (xParameters != null)
                            {
                                // The field-type value for the Prime branch. SaveToXML tests
                                // FieldType against the same number to write Prime again.
                                FECKeyMaterial.FieldType = 24577;
                                xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, new string('P', 1), "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                if (xCurve != null)
                                {
                                    // P is Base64 text decoded straight into bytes.
                                    FECKeyMaterial.P = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve));
                                }
                            }
                            else
                            {
                                // Every FieldID without Prime gets the other field-type value,
                                // even when none of GnB, TnB or PnB is found below. The integers
                                // then stay as Clear left them.
                                FECKeyMaterial.FieldType = 24578;
                                xParameters = SBXMLUtils.__Global.FindChildElement(xField, "GnB", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                if (xParameters != null)
                                {
                                    xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, new string('M', 1), "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                    if (xCurve != null)
                                    {
                                        // GnB carries only M. A non-numeric M becomes 0, which
                                        // SaveToXML's GnB test then rejects.
                                        FECKeyMaterial.M = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                    }
                                }
                                else
                                {
                                    xParameters = SBXMLUtils.__Global.FindChildElement(xField, "TnB", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                    if (xParameters != null)
                                    {
                                        // TnB carries a single K, which is stored in K1. M is not
                                        // set here, which matches the dsig11 save test for TnB: M
                                        // must be 0 and only K1 non-zero.
                                        xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, new string('K', 1), "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                        if (xCurve != null)
                                        {
                                            FECKeyMaterial.K1 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                        }
                                    }
                                    else
                                    {
                                        xParameters = SBXMLUtils.__Global.FindChildElement(xField, "PnB", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                        if (xParameters != null)
                                        {
                                            // PnB carries K1, K2 and K3, each read separately, so
                                            // a missing one stays at its cleared value. A save
                                            // writes PnB only when all three are non-zero and M is
                                            // 0.
                                            xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, "K1", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                            if (xCurve != null)
                                            {
                                                FECKeyMaterial.K1 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                            }

                                            xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, "K2", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                            if (xCurve != null)
                                            {
                                                FECKeyMaterial.K2 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                            }

                                            xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, "K3", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                                            if (xCurve != null)
                                            {
                                                FECKeyMaterial.K3 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Curve, Base, Order, CoFactor and ValidationData are read after FieldID,
                        // whichever basis was found.
                        xParameters = SBXMLUtils.__Global.FindChildElement(xElement, "Curve", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                        if (xParameters != null)
                        {
                            // A and B are Base64 text decoded into bytes.
                            xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, new string('A', 1), "http://www.w3.org/2009/xmldsig11#", "dsig11");
                            if (xCurve != null)
                            {
                                FECKeyMaterial.A = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve));
                            }

                            xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, new string('B', 1), "http://www.w3.org/2009/xmldsig11#", "dsig11");
                            if (xCurve != null)
                            {
                                FECKeyMaterial.B = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve));
                            }
                        }

                        xParameters = SBXMLUtils.__Global.FindChildElement(xElement, "Base", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                        if (xParameters != null)
                        {
                            // In this layout the base point is one Base64 byte string kept in
                            // Base. The ecdsa layout fills X and Y instead.
                            FECKeyMaterial.Base = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xParameters));
                        }


                        // Order is stored in N and is Base64, like Base and P.
                        xParameters = SBXMLUtils.__Global.FindChildElement(xElement, "Order", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                        if (xParameters != null)
                        {
                            FECKeyMaterial.N = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xParameters));
                        }

                        xParameters = SBXMLUtils.__Global.FindChildElement(xElement, "CoFactor", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                        if (xParameters != null)
                        {
                            // CoFactor is a plain integer. Text that does not parse gives 0, and
                            // SaveToXML omits CoFactor when H is 0.
                            FECKeyMaterial.H = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xParameters)), 0);
                        }

                        xParameters = SBXMLUtils.__Global.FindChildElement(xElement, "ValidationData", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                        if (xParameters != null)
                        {
                            // The hashAlgorithm URN is turned into an OID and then into an
                            // algorithm id. SaveToXML reverses this, but writes ValidationData
                            // only when the id is non-zero and Seed is non-empty.
                            if (xParameters.HasAttribute("hashAlgorithm"))
                            {
                                FECKeyMaterial.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(__Global.URNStrToOID(xParameters["hashAlgorithm"]));
                            }
                            xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, "seed", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                            if (xCurve != null)
                            {
                                FECKeyMaterial.Seed = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve));
                            }
                        }
                    }
                }
                // The public key is one Base64 blob, decoded and given to LoadPublic whole. This
                // runs for both the named and the explicit parameter cases.
                xPublicKey = SBXMLUtils.__Global.FindChildElement(xKeyValue, "PublicKey", "http://www.w3.org/2009/xmldsig11#", "dsig11");
                if (xPublicKey != null)
                {
                    FPublicData = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xPublicKey));
                    // When decoding returned null, LoadPublic is given a length of 0.
                    FECKeyMaterial.LoadPublic(FPublicData, 0, FPublicData == null ? 0 : FPublicData.Length);
                }
            }
            else
            {
                // The ecdsa layout, reached only when there is no ECKeyValue child.
                xKeyValue = SBXMLUtils.__Global.FindChildElement(Element as TElXMLDOMElement, "ECDSAKeyValue", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                if (xKeyValue == null)
                {
                    throw new EElXMLError(725010, "XML element '{0}' not found.",
                      "ECKeyValue/ECDSAKeyValue");
                }
                // Format 0 is recorded so that a later save writes ECDSAKeyValue. Any value other
                // than 1 would have the same effect.
                FKeyValueFormat = 0;
                xParameters = SBXMLUtils.__Global.FindChildElement(xKeyValue, "DomainParameters", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                if (xParameters != null)
                {
                    // In this layout the DomainParameters wrapper is needed. Without it both flags
                    // stay false and only PublicKey is read.
                    FIncludeDomainParameters = true;
                    xParams = SBXMLUtils.__Global.FindChildElement(xParameters, "ExplicitParams", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                    if (xParams != null)
                    {
                        FUseExplicitParameters = true;
                        xField = SBXMLUtils.__Global.FindChildElement(xParams, "FieldParams", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                        if (xField != null)
                        {
                            // A P child selects the Prime field-type value. P here is a text big
                            // integer converted to bytes, not Base64.
                            xCurve = SBXMLUtils.__Global.FindChildElement(xField, new string('P', 1), "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                            if (xCurve != null)
                            {
                                FECKeyMaterial.FieldType = 24577;
                                // This is the same ConvertBigIntToBinary call, with false, that
                                // ReadFieldElementBytes uses for PrimeFieldElemType values.
                                FECKeyMaterial.P = SBXMLUtils.__Global.ConvertBigIntToBinary(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), false);
                            }
                            else
                            {
                                // Without P, the other field-type value is set and each
                                // binary-basis integer that is present is read.
                                FECKeyMaterial.FieldType = 24578;
                                xCurve = SBXMLUtils.__Global.FindChildElement(xField, new string('M', 1), "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                                if (xCurve != null)
                                {
                                    FECKeyMaterial.M = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                }

                                // Both K and K1 feed K1. A K child is read first, and a K1 child,
                                // if also present, overwrites it. SaveToXML writes K for
                                // TnBFieldParamsType and K1 for PnBFieldParamsType, so either form
                                // reads back into K1.
                                xCurve = SBXMLUtils.__Global.FindChildElement(xField, new string('K', 1), "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                                if (xCurve != null)
                                {
                                    FECKeyMaterial.K1 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                }

                                xCurve = SBXMLUtils.__Global.FindChildElement(xField, "K1", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                                if (xCurve != null)
                                {
                                    FECKeyMaterial.K1 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                }

                                xCurve = SBXMLUtils.__Global.FindChildElement(xField, "K2", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                                if (xCurve != null)
                                {
                                    FECKeyMaterial.K2 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                }

                                xCurve = SBXMLUtils.__Global.FindChildElement(xField, "K3", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                                if (xCurve != null)
                                {
                                    FECKeyMaterial.K3 = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                                }
                            }
                        }

                        xElement = SBXMLUtils.__Global.FindChildElement(xParams, "CurveParams", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                        if (xElement != null)
                        {
                            // ReadFieldElementBytes returns an empty array for a missing child,
                            // and the length test then leaves A unchanged. The same pattern guards
                            // B, X, Y, QX and QY below.
                            FPublicData = ReadFieldElementBytes(xElement, new string('A', 1));
                            if (FPublicData != null && FPublicData.Length > 0)
                            {
                                FECKeyMaterial.A = FPublicData;
                            }

                            FPublicData = ReadFieldElementBytes(xElement, new string('B', 1));
                            if (FPublicData != null && FPublicData.Length > 0)
                            {
                                FECKeyMaterial.B = FPublicData;
                            }

                            // Seed here is hex text decoded with ConvertHexToBinary. The dsig11
                            // layout carries it as Base64 instead.
                            xCurve = SBXMLUtils.__Global.FindChildElement(xElement, "Seed", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                            if (xCurve != null)
                            {
                                FECKeyMaterial.Seed = SBXMLUtils.__Global.ConvertHexToBinary(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)));
                            }
                        }

                        xElement = SBXMLUtils.__Global.FindChildElement(xParams, "BasePointParams", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                        if (xElement != null)
                        {
                            // The base point is stored as separate X and Y coordinates, each read
                            // through ReadFieldElementBytes with its own xsi:type.
                            xBase = SBXMLUtils.__Global.FindChildElement(xElement, "BasePoint", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                            if (xBase != null)
                            {
                                FPublicData = ReadFieldElementBytes(xBase, new string('X', 1));
                                if (FPublicData != null && FPublicData.Length > 0)
                                {
                                    FECKeyMaterial.X = FPublicData;
                                }

                                FPublicData = ReadFieldElementBytes(xBase, new string('Y', 1));
                                if (FPublicData != null && FPublicData.Length > 0)
                                {
                                    FECKeyMaterial.Y = FPublicData;
                                }
                            }

                            // BasePointParams also carries Order and Cofactor next to BasePoint.
                            xCurve = SBXMLUtils.__Global.FindChildElement(xElement, "Order", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                            if (xCurve != null)
                            {
                                // Order uses the same big-integer text form as P.
                                FECKeyMaterial.N = SBXMLUtils.__Global.ConvertBigIntToBinary(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), false);
                            }

                            xCurve = SBXMLUtils.__Global.FindChildElement(xElement, "Cofactor", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                            if (xCurve != null)
                            {
                                // The element is named Cofactor in this layout and CoFactor in the
                                // dsig11 layout; both end up in H.
                                FECKeyMaterial.H = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xCurve)), 0);
                            }
                        }
                    }
                    else
                    {
                        // Named-curve form: the OID comes from the URN attribute. Unlike the
                        // dsig11 branch, there is no fallback to text content.
                        xCurve = SBXMLUtils.__Global.FindChildElement(xParameters, "NamedCurve", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                        if (xCurve != null)
                        {
                            FECKeyMaterial.CurveOID = __Global.URNStrToOID(xCurve["URN"]);
                        }
                    }
                }

                // The public point is set coordinate by coordinate into QX and QY, not passed
                // through LoadPublic as in the dsig11 layout.
                xPublicKey = SBXMLUtils.__Global.FindChildElement(xKeyValue, "PublicKey", "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
                if (xPublicKey != null)
                {
                    FPublicData = ReadFieldElementBytes(xPublicKey, new string('X', 1));
                    if (FPublicData != null && FPublicData.Length > 0)
                    {
                        FECKeyMaterial.QX = FPublicData;
                    }

                    FPublicData = ReadFieldElementBytes(xPublicKey, new string('Y', 1));
                    if (FPublicData != null && FPublicData.Length > 0)
                    {
                        FECKeyMaterial.QY = FPublicData;
                    }

                }
            }
            SBUtils.__Global.ReleaseArray(ref FPublicData);
        }

        /// <summary>
        /// Reads one ecdsa field value from the Value attribute of the child Name under Parent,
        /// picking the decoder from that child's xsi:type. It returns an empty array when the child
        /// is missing, and callers treat that as absent. PrimeFieldElemType uses
        /// ConvertBigIntToBinary with false, CharTwoFieldElemType uses ConvertHexToBinary, and any
        /// other value uses ConvertBigIntToBinary with true. Example: a value written by
        /// AppendFieldValue with PrimeNumberType 1 is typed CharTwoFieldElemType and comes back
        /// through the hex decoder.
        /// </summary>
        internal static byte[] ReadFieldElementBytes(TElXMLDOMElement Parent, string Name)
        {
            TElXMLDOMElement Element = null;
            string vType;
            string Data;
            byte[] vEmptyArray = SBUtils.__Global.EmptyArray();


            Element = SBXMLUtils.__Global.FindChildElement(Parent, Name, "http://www.w3.org/2001/04/xmldsig-more#", "ecdsa");
            if (Element == null)
            {
                return vEmptyArray;
            }
            // The attribute is read by namespace URI and local name, so any prefix bound to the
            // XMLSchema-instance namespace works. Its value, however, must use the literal ecdsa:
            // prefix to match. For example, ec:PrimeFieldElemType falls to the last branch.
            vType = Element.GetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "type");
            // The value lives in a Value attribute, not in element text, and is trimmed before
            // decoding.
            Data = SBStrUtils.__Global.StringTrim(Element["Value"]);
            if (vType == "ecdsa:PrimeFieldElemType")
            {
                vEmptyArray = SBXMLUtils.__Global.ConvertBigIntToBinary(Data, false);
            }
            else if (vType == "ecdsa:CharTwoFieldElemType")
            {
                vEmptyArray = SBXMLUtils.__Global.ConvertHexToBinary(Data);
            }
            else
            {
                vEmptyArray = SBXMLUtils.__Global.ConvertBigIntToBinary(Data, true);
            }
            SBUtils.__Global.ReleaseString(ref vType);
            SBUtils.__Global.ReleaseString(ref Data);
            return vEmptyArray;
        }

        /// <summary>
        /// Builds a new ds:KeyValue element in Document from the current key material and flags. It
        /// chooses ECKeyValue when KeyValueFormat is 1 and ECDSAKeyValue otherwise, and does not
        /// append the result anywhere itself. Formatter may be null, its default, and is passed
        /// unchanged to the static TElXMLCustomFormatter helpers. In each branch the outer element
        /// is appended to the result in a finally block, after which any exception still
        /// propagates.
        /// </summary>
        public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
        {
            // Bundles the document, this object and the formatter, so that the static
            // AppendFieldValue can reach all three, including PrimeNumberType, through one ref
            // argument.
            SaveContext xb = new SaveContext();
            xb.Document = Document;
            xb.Owner = this;
            xb.Formatter = Formatter;

            TElXMLDOMNode result = null;
            byte[] FPublicData = SBUtils.__Global.EmptyArray();
            Int32 Len = 0;
            string StringData;
            TElXMLDOMElement vBase = null;
            TElXMLDOMElement Element = null;
            TElXMLDOMElement xField = null;
            TElXMLDOMElement SubElement = null;
            TElXMLDOMElement xCurves = null;
            TElXMLDOMElement xBasePointParams = null;
            TElXMLDOMElement xBase = null;
            TElXMLDOMElement xElement = null;

            // Checked before any element is created.
            if (xb.Document == null)
            {
                throw new EElXMLError(725002, "No XML document available.");
            }
            // The outer KeyValue is created in the xmldsig namespace, and both layouts nest their
            // own element inside it.
            result = xb.Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyValue");
            // Format 1 writes the dsig11 layout. Every other value, not only 0, takes the ecdsa
            // branch below.
            if (FKeyValueFormat == 1)
            {
                vBase = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "ECKeyValue");
                // The caller-chosen dsig11 prefix is declared on ECKeyValue.
                SBXMLUtils.__Global.AddPrefixes(vBase, FDSIG11Prefix, "http://www.w3.org/2009/xmldsig11#");
                // Push/Pop pairs bracket the building of a parent's children. A parent is pushed
                // before children are appended into it, and popped just before it is appended to
                // its own parent. This first Push, on result, is matched by the Pop in the finally
                // block.
                TElXMLCustomFormatter.Push(xb.Formatter, result as TElXMLDOMElement);
                try
                {
                    // A named curve is written only when explicit parameters are not requested and
                    // CurveOID is non-empty. Example: UseExplicitParameters false with an empty
                    // CurveOID still goes to ECParameters. IncludeDomainParameters is not
                    // consulted in this layout.
                    if (!FUseExplicitParameters && FECKeyMaterial.CurveOID != null && FECKeyMaterial.CurveOID.Length != 0)
                    {
                        Element = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "NamedCurve");
                        // The OID is written as urn:oid: followed by OIDToStr's text. LoadFromXML
                        // turns it back with URNStrToOID.
                        Element["URI"] = "urn:oid:" + SBStrUtils.__Global.OIDToStr(FECKeyMaterial.CurveOID);
                        TElXMLCustomFormatter.AppendElement(xb.Formatter, vBase, Element);
                    }
                    else
                    {
                        // Explicit parameters: the stack grows to result, ECKeyValue,
                        // ECParameters, FieldID. The later Pops remove these innermost first, and
                        // the Pop before the final append leaves only result for the finally
                        // block.
                        Element = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "ECParameters");
                        TElXMLCustomFormatter.Push(xb.Formatter, vBase);
                        xField = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "FieldID");
                        TElXMLCustomFormatter.Push(xb.Formatter, Element);
                        TElXMLCustomFormatter.Push(xb.Formatter, xField);
                        // FieldType must equal one of the two values LoadFromXML assigns. Any
                        // other value throws 725764 before ECParameters is attached to ECKeyValue.
                        if (FECKeyMaterial.FieldType == 24577)
                        {
                            SubElement = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "Prime");
                            xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", new string('P', 1));
                            // P is passed through ToCryptoBinary and then Base64-encoded.
                            // LoadFromXML reads it back with ConvertFromBase64String.
                            StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FECKeyMaterial.P));
                            TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 1);
                            SBUtils.__Global.ReleaseString(ref StringData);
                        }
                        else if (FECKeyMaterial.FieldType == 24578)
                        {
                            // The binary basis is chosen by which integers are non-zero: M alone
                            // gives GnB, K1 alone gives TnB, and K1, K2 and K3 with M 0 give PnB.
                            // Example: M 0, K1 3, K2 5, K3 7 gives PnB, while M 9 with K1 3
                            // matches none of them and throws 725764.
                            if (FECKeyMaterial.M != 0 && FECKeyMaterial.K1 == 0 && FECKeyMaterial.K2 == 0 && FECKeyMaterial.K3 == 0)
                            {
                                SubElement = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "GnB");
                                xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", new string('M', 1));
                                StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.M);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 0);
                                SBUtils.__Global.ReleaseString(ref StringData);
                            }
                            else if (FECKeyMaterial.M == 0 && FECKeyMaterial.K1 != 0 && FECKeyMaterial.K2 == 0 && FECKeyMaterial.K3 == 0)
                            {
                                // TnB writes only K, taken from K1. M is 0 on this path and is not
                                // written.
                                SubElement = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "TnB");
                                xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", new string('K', 1));
                                StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K1);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 0);
                                SBUtils.__Global.ReleaseString(ref StringData);
                            }
                            else if (FECKeyMaterial.M == 0 && FECKeyMaterial.K1 != 0 && FECKeyMaterial.K2 != 0 && FECKeyMaterial.K3 != 0)
                            {
                                SubElement = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "PnB");
                                xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "K1");
                                StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K1);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 0);
                                xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "K2");
                                StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K2);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 0);
                                xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "K3");
                                StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K3);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 0);
                                SBUtils.__Global.ReleaseString(ref StringData);
                            }
                            else
                            {
                                throw new EElXMLSecurityError(725764, "Unsupported EC field type");
                            }
                        }
                        else
                        {
                            throw new EElXMLSecurityError(725764, "Unsupported EC field type");
                        }
                        // Pops FieldID and attaches the basis element to it. The next Pop removes
                        // ECParameters so that FieldID can then be attached to it.
                        TElXMLCustomFormatter.Pop(xb.Formatter);
                        TElXMLCustomFormatter.AppendElement(xb.Formatter, xField, SubElement);
                        TElXMLCustomFormatter.Pop(xb.Formatter);
                        TElXMLCustomFormatter.AppendElement(xb.Formatter, Element, xField);
                        // ECParameters is pushed again while Curve is built. A and B are written
                        // only when non-empty, so Curve can end up with no children.
                        SubElement = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "Curve");
                        TElXMLCustomFormatter.Push(xb.Formatter, Element);
                        if (FECKeyMaterial.A != null && FECKeyMaterial.A.Length != 0)
                        {
                            xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", new string('A', 1));
                            StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FECKeyMaterial.A));
                            TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 1);
                            SBUtils.__Global.ReleaseString(ref StringData);
                        }
                        if (FECKeyMaterial.B != null && FECKeyMaterial.B.Length != 0)
                        {
                            xCurves = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", new string('B', 1));
                            StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FECKeyMaterial.B));
                            TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, SubElement, xCurves, StringData, 1);
                            SBUtils.__Global.ReleaseString(ref StringData);
                        }
                        TElXMLCustomFormatter.Pop(xb.Formatter);
                        TElXMLCustomFormatter.AppendElement(xb.Formatter, Element, SubElement);
                        // Base and Order are written even when empty; only CoFactor and
                        // ValidationData are optional.
                        xBase = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "Base");
                        StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FECKeyMaterial.Base));
                        TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xBase, StringData, 1);
                        SBUtils.__Global.ReleaseString(ref StringData);
                        xBase = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "Order");
                        StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FECKeyMaterial.N));
                        TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xBase, StringData, 1);
                        SBUtils.__Global.ReleaseString(ref StringData);
                        // H 0 means no cofactor. This also covers a CoFactor that failed to parse
                        // on load.
                        if (FECKeyMaterial.H != 0)
                        {
                            xBase = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "CoFactor");
                            StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.H);
                            TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xBase, StringData, 0);
                            SBUtils.__Global.ReleaseString(ref StringData);
                        }
                        // ValidationData needs both a hash algorithm and a seed. A seed without a
                        // hash algorithm is dropped in this layout, while the ecdsa layout writes
                        // Seed on its own.
                        if (FECKeyMaterial.HashAlgorithm != 0 && FECKeyMaterial.Seed != null && FECKeyMaterial.Seed.Length != 0)
                        {
                            xBase = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "ValidationData");
                            // The hash algorithm id is mapped to its OID and written as a urn:oid:
                            // attribute, which LoadFromXML maps back with GetHashAlgorithmByOID.
                            xBase["hashAlgorithm"] = "urn:oid:" + SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByHashAlgorithm(FECKeyMaterial.HashAlgorithm));
                            StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FECKeyMaterial.Seed));
                            SubElement = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "seed");
                            TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, xBase, SubElement, StringData, 1);
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, Element, xBase);
                            SBUtils.__Global.ReleaseString(ref StringData);
                        }
                        // This Pop removes ECKeyValue, leaving result as the only entry for the
                        // finally block.
                        TElXMLCustomFormatter.Pop(xb.Formatter);
                        TElXMLCustomFormatter.AppendElement(xb.Formatter, vBase, Element);
                    }
                    // SavePublic is called twice. The first call, with an empty buffer and Len 0,
                    // is relied on to put the needed size in Len; the buffer is then sized to Len
                    // and filled. A Len of 0 after the first call means no public key, and
                    // PublicKey is omitted.
                    FPublicData = SBUtils.__Global.EmptyArray();
                    Len = 0;
                    FECKeyMaterial.SavePublic(ref FPublicData, 0, ref Len);
                    if (Len != 0)
                    {
                        SBUtils.__Global.SetLength(ref FPublicData, Len);
                        FECKeyMaterial.SavePublic(ref FPublicData, 0, ref Len);
                        // The public blob gets the same ToCryptoBinary and Base64 treatment as the
                        // parameters. LoadFromXML feeds the decoded bytes back to LoadPublic.
                        StringData = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FPublicData));
                        xBasePointParams = xb.Document.CreateElementNS("http://www.w3.org/2009/xmldsig11#", "PublicKey");
                        TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, vBase, xBasePointParams, StringData, 1);
                        SBUtils.__Global.ReleaseString(ref StringData);
                        SBUtils.__Global.ReleaseArray(ref FPublicData);
                    }
                }
                finally
                {
                    // Runs on success and on failure: it pops result and attaches ECKeyValue to
                    // it.
                    TElXMLCustomFormatter.Pop(xb.Formatter);
                    TElXMLCustomFormatter.AppendElement(xb.Formatter, result as TElXMLDOMElement, vBase);

                }
            }
            else
            {
                // The ecdsa layout, where values are text big integers or typed field elements
                // rather than Base64.
                vBase = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "ECDSAKeyValue");
                SBXMLUtils.__Global.AddPrefixes(vBase, FECDSAPrefix, "http://www.w3.org/2001/04/xmldsig-more#");
                TElXMLCustomFormatter.Push(xb.Formatter, result as TElXMLDOMElement);
                try
                {
                    // Domain parameters are written only when IncludeDomainParameters is true.
                    // Otherwise ECDSAKeyValue holds just PublicKey.
                    if (FIncludeDomainParameters)
                    {
                        xBasePointParams = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "DomainParameters");
                        TElXMLCustomFormatter.Push(xb.Formatter, vBase);
                        // Same named-versus-explicit rule as the dsig11 branch, but here the OID
                        // goes in a URN attribute instead of URI.
                        if (!FUseExplicitParameters && FECKeyMaterial.CurveOID != null && FECKeyMaterial.CurveOID.Length != 0)
                        {
                            Element = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "NamedCurve");
                            Element["URN"] = "urn:oid:" + SBStrUtils.__Global.OIDToStr(FECKeyMaterial.CurveOID);
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, xBasePointParams, Element);
                        }
                        else
                        {
                            // Pushes here go result, ECDSAKeyValue, DomainParameters, then
                            // FieldParams, CurveParams and BasePointParams in turn. Each is
                            // filled, popped and attached before the next one starts.
                            xBase = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "ExplicitParams");
                            TElXMLCustomFormatter.Push(xb.Formatter, xBasePointParams);
                            Element = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "FieldParams");
                            TElXMLCustomFormatter.Push(xb.Formatter, Element);
                            // The field kind is written as an xsi:type on FieldParams. The text
                            // always starts with ecdsa:, whatever ECDSAPrefix is set to.
                            if (FECKeyMaterial.FieldType == 24577)
                            {
                                Element.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", "ecdsa:PrimeFieldParamsType");
                                xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", new string('P', 1));
                                StringData = SBXMLUtils.__Global.ConvertBinaryToBigInt(FECKeyMaterial.P, false);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                SBUtils.__Global.ReleaseString(ref StringData);
                            }
                            else if (FECKeyMaterial.FieldType == 24578)
                            {
                                // Same non-zero tests as the dsig11 branch, except for TnB. Here
                                // TnB needs both M and K1 non-zero and writes M and K, which
                                // LoadFromXML reads back into M and K1. Example: M 9 with K1 2
                                // gives TnBFieldParamsType, and M 9 alone gives
                                // CharTwoFieldParamsType.
                                if (FECKeyMaterial.M != 0 && FECKeyMaterial.K1 == 0 && FECKeyMaterial.K2 == 0 && FECKeyMaterial.K3 == 0)
                                {
                                    Element.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", "ecdsa:CharTwoFieldParamsType");
                                    xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", new string('M', 1));
                                    StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.M);
                                    TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                    SBUtils.__Global.ReleaseString(ref StringData);
                                }
                                else if (FECKeyMaterial.M != 0 && FECKeyMaterial.K1 != 0 && FECKeyMaterial.K2 == 0 && FECKeyMaterial.K3 == 0)
                                {
                                    Element.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", "ecdsa:TnBFieldParamsType");
                                    xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", new string('M', 1));
                                    StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.M);
                                    TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                    xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", new string('K', 1));
                                    StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K1);
                                    TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                    SBUtils.__Global.ReleaseString(ref StringData);
                                }
                                else if (FECKeyMaterial.M == 0 && FECKeyMaterial.K1 != 0 && FECKeyMaterial.K2 != 0 && FECKeyMaterial.K3 != 0)
                                {
                                    Element.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", "ecdsa:PnBFieldParamsType");
                                    xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "K1");
                                    StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K1);
                                    TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                    xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "K2");
                                    StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K2);
                                    TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                    xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "K3");
                                    StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.K3);
                                    TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, Element, xCurves, StringData, 0);
                                    SBUtils.__Global.ReleaseString(ref StringData);
                                }
                                else
                                {
                                    throw new EElXMLSecurityError(725764, "Unsupported EC field type");
                                }
                            }
                            else
                            {
                                throw new EElXMLSecurityError(725764, "Unsupported EC field type");
                            }
                            TElXMLCustomFormatter.Pop(xb.Formatter);
                            // FieldParams is attached to ExplicitParams. ExplicitParams itself is
                            // never pushed; only its children are.
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, xBase, Element);
                            xCurves = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "CurveParams");
                            TElXMLCustomFormatter.Push(xb.Formatter, xCurves);
                            // A and B go through AppendFieldValue, so their form follows
                            // PrimeNumberType and they are written even when empty.
                            AppendFieldValue(ref xb, xCurves, new string('A', 1), FECKeyMaterial.A);
                            AppendFieldValue(ref xb, xCurves, new string('B', 1), FECKeyMaterial.B);
                            // Seed is written as BinaryToString text when non-empty. LoadFromXML
                            // decodes it with ConvertHexToBinary.
                            if (FECKeyMaterial.Seed != null && FECKeyMaterial.Seed.Length != 0)
                            {
                                Element = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "Seed");
                                StringData = SBBufferUtils.__Global.BinaryToString(FECKeyMaterial.Seed);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, xCurves, Element, StringData, 0);
                                SBUtils.__Global.ReleaseString(ref StringData);
                            }
                            TElXMLCustomFormatter.Pop(xb.Formatter);
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, xBase, xCurves);
                            xField = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "BasePointParams");
                            TElXMLCustomFormatter.Push(xb.Formatter, xField);
                            // The base point is written from X and Y. Base is used only by the
                            // dsig11 layout.
                            xElement = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "BasePoint");
                            TElXMLCustomFormatter.Push(xb.Formatter, xElement);
                            AppendFieldValue(ref xb, xElement, new string('X', 1), FECKeyMaterial.X);
                            AppendFieldValue(ref xb, xElement, new string('Y', 1), FECKeyMaterial.Y);
                            TElXMLCustomFormatter.Pop(xb.Formatter);
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, xField, xElement);
                            xElement = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "Order");
                            // Order is always written, in the same big-integer text form as P.
                            StringData = SBXMLUtils.__Global.ConvertBinaryToBigInt(FECKeyMaterial.N, false);
                            TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, xField, xElement, StringData, 0);
                            SBUtils.__Global.ReleaseString(ref StringData);
                            // Cofactor, as this layout spells it, follows the same H 0 rule as the
                            // dsig11 branch.
                            if (FECKeyMaterial.H != 0)
                            {
                                xElement = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "Cofactor");
                                StringData = SBStrUtils.__Global.IntToStr(FECKeyMaterial.H);
                                TElXMLCustomFormatter.AppendElementWithText(xb.Formatter, xField, xElement, StringData, 0);
                                SBUtils.__Global.ReleaseString(ref StringData);
                            }
                            TElXMLCustomFormatter.Pop(xb.Formatter);
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, xBase, xField);
                            TElXMLCustomFormatter.Pop(xb.Formatter);
                            TElXMLCustomFormatter.AppendElement(xb.Formatter, xBasePointParams, xBase);
                        }
                        TElXMLCustomFormatter.Pop(xb.Formatter);
                        TElXMLCustomFormatter.AppendElement(xb.Formatter, vBase, xBasePointParams);
                    }
                    // PublicKey is always written with QX and QY, even when they are empty. It
                    // comes after any domain parameters in document order.
                    SubElement = xb.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", "PublicKey");
                    TElXMLCustomFormatter.Push(xb.Formatter, vBase);
                    AppendFieldValue(ref xb, SubElement, new string('X', 1), FECKeyMaterial.QX);
                    AppendFieldValue(ref xb, SubElement, new string('Y', 1), FECKeyMaterial.QY);
                    TElXMLCustomFormatter.Pop(xb.Formatter);
                    TElXMLCustomFormatter.AppendElement(xb.Formatter, vBase, SubElement);
                }
                finally
                {
                    // Matches the Push on result at the top of this branch, and attaches
                    // ECDSAKeyValue on every path out of the try.
                    TElXMLCustomFormatter.Pop(xb.Formatter);
                    TElXMLCustomFormatter.AppendElement(xb.Formatter, result as TElXMLDOMElement, vBase);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a child Name under Parent in the ecdsa namespace and stores Value in its Value
        /// attribute, encoded according to the owner's PrimeNumberType. 0 gives
        /// ConvertBinaryToBigInt text typed PrimeFieldElemType, 1 gives BinaryToString text typed
        /// CharTwoFieldElemType, and any other number throws 725766. ReadFieldElementBytes chooses
        /// its decoder from the same type names. Value is not checked for emptiness, so empty
        /// fields still produce an element.
        /// </summary>
        internal static void AppendFieldValue(ref SaveContext context, TElXMLDOMElement Parent, string Name, byte[] Value)
        {
            TElXMLDOMElement Element;
            Element = context.Document.CreateElementNS("http://www.w3.org/2001/04/xmldsig-more#", Name);
            if (context.Owner.FPrimeNumberType == 0)
            {
                Element["Value"] = SBXMLUtils.__Global.ConvertBinaryToBigInt(Value, false);
                Element.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", "ecdsa:PrimeFieldElemType");
            }
            else if (context.Owner.FPrimeNumberType == 1)
            {
                Element["Value"] = SBBufferUtils.__Global.BinaryToString(Value);
                Element.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", "ecdsa:CharTwoFieldElemType");
            }
            else
            {
                throw new EElXMLSecurityError(725766, "Unsupported prime number type");
            }

            // The element is attached last, after its type is set, so a thrown 725766 leaves
            // Parent without a partial child.
            TElXMLCustomFormatter.AppendElement(context.Formatter, Parent, Element);
        }

        /// <summary>
        /// Creates the owned key material and sets the defaults: dsig11 layout, PrimeFieldElemType
        /// values, domain parameters included, a named curve preferred, and the prefixes dsig11 and
        /// ecdsa. LoadFromXML later overwrites the format and both flags, but not the prefixes or
        /// PrimeNumberType.
        /// </summary>
        public TElXMLKeyInfoECData(Boolean AOwnResources) : base(AOwnResources)
        {
            FECKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
            FKeyValueFormat = 1;
            FPrimeNumberType = 0;
            FIncludeDomainParameters = true;
            FUseExplicitParameters = false;
            FDSIG11Prefix = "dsig11";
            FECDSAPrefix = "ecdsa";
        }

        /// <summary>
        /// Same defaults as the other constructor. The manager and provider go both to the base
        /// class and to the new key material.
        /// </summary>
        public TElXMLKeyInfoECData(Boolean AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager AManager, SBCryptoProv.TElCustomCryptoProvider AProvider) : base(AOwnResources, AManager, AProvider)
        {
            FECKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(AManager, AProvider);
            FKeyValueFormat = 1;
            FPrimeNumberType = 0;
            FIncludeDomainParameters = true;
            FUseExplicitParameters = false;
            FDSIG11Prefix = "dsig11";
            FECDSAPrefix = "ecdsa";
        }

        /// <summary>
        /// The field is set to null before the object is freed through a temporary, so it never
        /// refers to a freed object. The prefixes are released, and the base class is destroyed
        /// last. ECKeyMaterial returns null afterwards.
        /// </summary>
        public override void Destroy()
        {
            object tmp1;
            tmp1 = FECKeyMaterial; FECKeyMaterial = null;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            SBUtils.__Global.ReleaseString(ref FDSIG11Prefix);
            SBUtils.__Global.ReleaseString(ref FECDSAPrefix);
            base.Destroy();
        }

        /// <summary>
        /// Class-level factory returned by GetMetaClass. It reports TElXMLKeyInfoECData as its type
        /// and creates instances through the two constructors.
        /// </summary>
        public new class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass()
            {
                // Created once by the static constructor. The instance constructor is protected
                // internal, so other code goes through Instance.
                Instance = new MetaClass();
            }
            public override Type ActualType()
            {
                return typeof(TElXMLKeyInfoECData);
            }

            public override object @new(Boolean AOwnResources)
            {
                return new TElXMLKeyInfoECData(AOwnResources);
            }

            public override object @new(Boolean AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager AManager, SBCryptoProv.TElCustomCryptoProvider AProvider)
            {
                return new TElXMLKeyInfoECData(AOwnResources, AManager, AProvider);
            }
        }

        /// <summary>
        /// Per-call bundle built at the start of SaveToXML and passed by ref to AppendFieldValue.
        /// </summary>
        internal struct SaveContext
        {
            public TElXMLDOMDocument Document;
            /// <summary>
            /// Lets the static AppendFieldValue read the owner's PrimeNumberType.
            /// </summary>
            public TElXMLKeyInfoECData Owner;
            public TElXMLCustomFormatter Formatter;
        }

        /// <summary>
        /// Returns the shared MetaClass singleton, so every instance reports the same factory.
        /// </summary>
        public override TElXMLKeyInfoData.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Returns the owned instance, not a copy. Destroy frees it, and the getter then returns
        /// null.
        /// </summary>
        public SBPublicKeyCrypto.TElECKeyMaterial ECKeyMaterial
        {
            get
            {
                return FECKeyMaterial;
            }
        }

        /// <summary>
        /// 1 selects the dsig11 layout on save, and any other value selects the ecdsa layout. No
        /// range check is made.
        /// </summary>
        public short KeyValueFormat
        {
            get
            {
                return FKeyValueFormat;
            }
            set
            {
                FKeyValueFormat = value;
            }
        }

        /// <summary>
        /// Only 0 and 1 are accepted, and only when an ecdsa-layout save reaches AppendFieldValue.
        /// Other values throw there, not here.
        /// </summary>
        public short PrimeNumberType
        {
            get
            {
                return FPrimeNumberType;
            }
            set
            {
                FPrimeNumberType = value;
            }
        }

        /// <summary>
        /// Only the ecdsa layout reads this on save, and LoadFromXML overwrites it.
        /// </summary>
        public Boolean IncludeDomainParameters
        {
            get
            {
                return FIncludeDomainParameters;
            }
            set
            {
                FIncludeDomainParameters = value;
            }
        }

        /// <summary>
        /// Has effect only when domain parameters are written. With an empty CurveOID, explicit
        /// parameters are written regardless of this value.
        /// </summary>
        public Boolean UseExplicitParameters
        {
            get
            {
                return FUseExplicitParameters;
            }
            set
            {
                FUseExplicitParameters = value;
            }
        }

        /// <summary>
        /// Declared on ECDSAKeyValue on save. No check is made on the value.
        /// </summary>
        public string ECDSAPrefix
        {
            get
            {
                return FECDSAPrefix;
            }
            set
            {
                FECDSAPrefix = value;
            }
        }

        /// <summary>
        /// Declared on ECKeyValue on save. No check is made on the value.
        /// </summary>
        public string DSIG11Prefix
        {
            get
            {
                return FDSIG11Prefix;
            }
            set
            {
                FDSIG11Prefix = value;
            }
        }

    }

#pragma warning restore 1591
}
