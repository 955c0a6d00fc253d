/*
 * Static helpers that turn Office signature and entry validation statuses into one integer code,
 * and that read details of an Office document. Every status mapper sends raw value 1 to 0, sends a
 * set of values specific to its status type to 2, and sends the remaining values to 4. The three
 * signature mappers also send 4 to 3. f(document, name) answers named signature line queries, S
 * returns a numeric format code, and k returns a document type name.
 */
using System;

namespace sbx240G {
	internal sealed class hoJ
  {

    
    /// <summary>
    /// Converts from SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus to a validation status code.
    /// </summary>
    public static int f(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus a)
    {
        // Raw values 2, 3, 5, 6 and 7 become 2 and value 4 alone becomes 3. Example: 6 returns 2,
        // while 0 or 8 return 4.
        switch (((int)(a)))
        {
            case 1:
                return 0;
            case 2:
            case 3:
            case 5:
            case 6:
            case 7:
                {
                    return 2;
                }
            case 4:
                return 3;
            default:
                return 4;
        }
    }
    
    /// <summary>
    /// Converts from SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus to a validation status code.
    /// </summary>
    public static int A(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus a)
    {
        // Same table as the OpenXML signature mapper above, applied to binary signature statuses.
        switch (((int)(a)))
        {
            case 1:
                return 0;
            case 2:
            case 3:
            case 5:
            case 6:
            case 7:
                {
                    return 2;
                }
            case 4:
                return 3;
            default:
                return 4;
        }
    }
    
    /// <summary>
    /// Converts from SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus to a validation status code.
    /// </summary>
    public static int Q(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus a)
    {
        // Shorter list than the two mappers above: 6 and 7 fall to the default and return 4 here
        // instead of 2.
        switch (((int)(a)))
        {
            case 1:
                return 0;
            case 2:
            case 3:
            case 5:
                {
                    return 2;
                }
            case 4:
                return 3;
            default:
                return 4;
        }
    }

    /// <summary>
    /// Converts from SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus to a validation status code.
    /// </summary>
    public static int X(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus a)
    {
        // Part statuses have no result 3. Values 2 through 5 give 2, and everything except 1
        // otherwise gives 4.
        switch (((int)(a)))
        {
            case 1:
                return 0;
            case 2:
            case 3:
            case 4:
            case 5:
                {
                    return 2;
                }
            default:
                return 4;
        }
    }

    /// <summary>
    /// Converts from SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus to a validation status code.
    /// </summary>
    public static int g(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus a)
    {
        // Value 5 has its own case but returns 4, the same as the default. So only 1 gives 0, and
        // only 2 to 4 give 2.
        switch (((int)(a)))
        {
            case 1:
                return 0;
            case 2:
            case 3:
            case 4:
                {
                    return 2;
                }
            case 5:
                return 4;
            default:
                return 4;
        }
    }

    /// <summary>
    /// Converts from SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus to a validation status code.
    /// </summary>
    public static int Y(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus a)
    {
        // Gives the same results as g, without the separate case for 5.
        switch (((int)(a)))
        {
            case 1:
                return 0;
            case 2:
            case 3:
            case 4:
                {
                    return 2;
                }
            default:
                return 4;
        }
    }
	
	
	/// <summary>
	/// Queries signature line properties of an Office document.
	/// </summary>
	public static string f(SBOffice.TElOfficeDocument a, string b)
	{
		// Every answer is formatted through Yx.Ah.X().Fp. SignatureLineCount is answered even
		// without an OpenXML document, as 0. Any other name on such a document returns the
		// formatted empty string. When YF.h(b) holds, YF.M and YF.j split b into a property name
		// and an index; otherwise the index is 0.
		string result = default;
		try
		{
            if (SBStrUtils.__Global.StringEquals(b, "SignatureLineCount", true))
            {
                if (!((a == null) || (a.OpenXMLDocument == null)))
                {
                    result = Yx.Ah.X().Fp(a.OpenXMLDocument.SignatureLineCount);
                }
                else
                {
                    result = Yx.Ah.X().Fp(0L);
                }
                return result;
            }
            else
            {
                if ((a == null) || (a.OpenXMLDocument == null))
                {
                    result = Yx.Ah.X().Fp("");
                    return result;
                }
            }
            string propertyV1;
            int idx;
            if (YF.h(b))
            {
                propertyV1 = YF.M(b);
                idx = YF.j(b);
            }
            else
            {
                propertyV1 = b;
                idx = 0;
            }
			// The index must lie within the signature line count. Example: with 2 lines, 0 and 1
			// pass while -1 or 2 reach YF.A; with no lines, every index fails.
			if ((idx < 0) || (idx >= a.OpenXMLDocument.SignatureLineCount))
			{
				YF.A(1048580, "Property index out of bound");
			}
            SBOffice.TElOfficeOpenXMLSignatureLine sigline = a.OpenXMLDocument[idx];
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineAllowComments", true))
            {
                result = Yx.Ah.X().Fp(sigline.AllowComments);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineAdditionalSignatureInfo", true))
            {
                result = Yx.Ah.X().Fp(sigline.AdditionalSignatureInfo);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineID", true))
            {
                result = Yx.Ah.X().Fp(sigline.ID);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineImageData", true))
            {
                result = Yx.Ah.X().Fp(sigline.ImageData);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSignatureProviderId", true))
            {
                result = Yx.Ah.X().Fp(sigline.SignatureProviderId);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSignatureProviderUrl", true))
            {
                result = Yx.Ah.X().Fp(sigline.SignatureProviderUrl);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineShowSignDate", true))
            {
                result = Yx.Ah.X().Fp(sigline.ShowSignDate);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSigningInstructions", true))
            {
                result = Yx.Ah.X().Fp(sigline.SigningInstructions);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSuggestedSigner", true))
            {
                result = Yx.Ah.X().Fp(sigline.SuggestedSigner);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSuggestedSigner2", true))
            {
                result = Yx.Ah.X().Fp(sigline.SuggestedSigner2);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSuggestedSignerEmail", true))
            {
                result = Yx.Ah.X().Fp(sigline.SuggestedSignerEmail);
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSigned", true))
            {
                // Signed is true exactly when the line has a SignatureHandler.
                result = Yx.Ah.X().Fp(!(sigline.SignatureHandler == null));
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(propertyV1, "SignatureLineSignatureIndex", true))
            {
                // Searches the package's signature handlers by reference identity, not by
                // equality. The result stays -1 when the line is unsigned or its handler isn't
                // found. Example: a match with the second handler returns 1.
                int sigindex = -1;
				if (sigline.SignatureHandler != null)
				{
					for (int i = 0; i <= (a.OpenXMLDocument.SignatureHandlerCount - 1); i++)
					{
						if (object.ReferenceEquals(((SBOffice.TElOfficeOpenXMLPackage)a.OpenXMLDocument)[i], sigline.SignatureHandler))
						{
							sigindex = i;
							break;
						}
					}
				}
                result = Yx.Ah.X().Fp(sigindex);
                return result;
            }
            // Unrecognised names reach YF.Q with the original b, including any index part.
            YF.Q("Unknown config property name: " + b);
        }
        catch (YL) 
		{
			// YL errors propagate as they are. Other exceptions become an Invalid value error
			// through LE.A. If LE.A returns, result is still null, because every successful branch
			// returns directly.
			throw;
		}
		catch (Exception ee)
		{
			LE.A(ee, 1048580, "Invalid value");
		}
		return result;
	}
	
	
	public static int S(SBOffice.TElOfficeDocument a)
	{
		int result;
		// Format code: 1 for binary, 2 for OpenXML, 3 for OpenOffice and 4 for OpenXPS. A null
		// document or any other format gives 0.
		if (a == null)
		{
			result = 0;
			return result;
		}
		if (a.DocumentFormat == SBOffice.TSBDocumentFormat.dfBinary)
		{
			result = 1;
		}
		else
		{
			if (a.DocumentFormat == SBOffice.TSBDocumentFormat.dfOpenXML)
			{
				result = 2;
			}
			else
			{
				if (a.DocumentFormat == SBOffice.TSBDocumentFormat.dfOpenOffice)
				{
					result = 3;
				}
				else
				{
					if (a.DocumentFormat == SBOffice.TSBDocumentFormat.dfOpenXPS)
					{
						result = 4;
					}
					else
					{
						result = 0;
					}
				}
			}
		}
		return result;
	}
	
	
	public static string k(SBOffice.TElOfficeDocument a)
	{
		string result;
		// The name comes from the first non-null sub-document in the order binary, OpenXML,
		// OpenDocument, XPS. XPS gives the fixed text XPS, and a null document or one with no
		// sub-document gives Unknown.
		if (a == null)
		{
			result = "Unknown";
			return result;
		}
		if (a.BinaryDocument != null)
		{
			result = SBOffice.__Global.BinaryDocumentTypeToString(a.BinaryDocument.DocumentType);
		}
		else
		{
			if (a.OpenXMLDocument != null)
			{
				result = SBOffice.__Global.OpenXMLDocumentTypeToString(a.OpenXMLDocument.DocumentType);
			}
			else
			{
				if (a.OpenDocument != null)
				{
					result = SBOffice.__Global.OpenDocumentTypeToString(a.OpenDocument.DocumentType);
				}
				else
				{
					if (a.OpenXPSDocument != null)
					{
						result = "XPS";
					}
					else
					{
						result = "Unknown";
					}
				}
			}
		}
		return result;
	}
}
}
