/*
 * Maps OCSP response structures to and from ASN.1 through AsnReader and Asn1Writer. Each
 * DecodeFrom reads its fields in sequence order and hands nested parts to their own types, while
 * EncodeTo writes the same parts back in the same order. Optional lists under context tags 160,
 * 161 and 162 stay null when absent, which is how EncodeTo knows to omit them. OcspSingleResponse
 * and BasicOcspResponse keep a byte array taken from the reader after decoding. When that array is
 * non-empty, they write it as is instead of rebuilding from fields.
 */
using System;
using System.Collections.Generic;
namespace FtpClient
{
	internal class OcspResponseData
	{
		public List<OcspSingleResponse> SingleResponses;
		public List<OcspResponse> Responses;
		public List<OcspExtension> Extensions;
		/// <summary>
		/// Reads an outer sequence whose elements are tagged 160, 161 or 162 in any order; a
		/// repeated tag appends to the existing list, and any other tag throws 446.
		/// </summary>
		public void DecodeFrom(AsnReader reader)
		{
			reader._Zui();
			while (reader._wxc())
			{
				int tag = reader._Gyi();
				switch (tag)
				{
				case 160:
					if (this.SingleResponses == null)
					{
						this.SingleResponses = new List<OcspSingleResponse>();
					}
					// Each block is opened with _2Pf and _Zui and closed with _j8e, then _DMC
					// after the switch; keep those pairs balanced when adding a case.
					reader._2Pf(tag);
					reader._Zui();
					while (reader._wxc())
					{
						OcspSingleResponse single = new OcspSingleResponse();
						single.DecodeFrom(reader);
						this.SingleResponses.Add(single);
					}
					reader._j8e();
					break;
				case 161:
					if (this.Responses == null)
					{
						this.Responses = new List<OcspResponse>();
					}
					reader._2Pf(tag);
					reader._Zui();
					while (reader._wxc())
					{
						OcspResponse response = new OcspResponse();
						response.DecodeFrom(reader);
						this.Responses.Add(response);
					}
					reader._j8e();
					break;
				case 162:
					if (this.Extensions == null)
					{
						this.Extensions = new List<OcspExtension>();
					}
					reader._2Pf(tag);
					reader._Zui();
					while (reader._wxc())
					{
						OcspExtension extension = new OcspExtension();
						extension.DecodeFrom(reader);
						this.Extensions.Add(extension);
					}
					reader._j8e();
					break;
				default:
					throw new OAuthException(446, "Invalid Asn tag.");
				}
				reader._DMC();
			}
			reader._j8e();
		}
		/// <summary>
		/// Blocks are written in the fixed order 160, 161, 162 regardless of decode order, each
		/// _P7D/_Zai closed by _y0/_kYG.
		/// </summary>
		public void EncodeTo(Asn1Writer writer)
		{
			writer._Zai();
			if (this.SingleResponses != null)
			{
				writer._P7D(160);
				writer._Zai();
				for (int index = 0; index < this.SingleResponses.Count; index++)
				{
					this.SingleResponses[index].EncodeTo(writer);
				}
				writer._y0();
				writer._kYG();
			}
			if (this.Responses != null)
			{
				writer._P7D(161);
				writer._Zai();
				for (int index = 0; index < this.Responses.Count; index++)
				{
					this.Responses[index].EncodeTo(writer);
				}
				writer._y0();
				writer._kYG();
			}
			if (this.Extensions != null)
			{
				writer._P7D(162);
				writer._Zai();
				for (int index = 0; index < this.Extensions.Count; index++)
				{
					this.Extensions[index].EncodeTo(writer);
				}
				writer._y0();
				writer._kYG();
			}
			writer._y0();
		}
	}
	internal class OcspSingleResponse
	{
		public CertIdentifier CertId = new CertIdentifier();
		public AlgorithmIdentifier2 Algorithm = new AlgorithmIdentifier2();
		public byte[] ThisUpdate = Defaults.Standard;
		public byte[] RawEncoding = Defaults.Standard;
		public byte[] StatusBytes = Defaults.Standard;
		/// <summary>
		/// Fields are read in the order CertId, StatusBytes, Algorithm, ThisUpdate; the byte array
		/// from _NCe after _j8e becomes RawEncoding.
		/// </summary>
		public void DecodeFrom(AsnReader reader)
		{
			reader._7uD();
			reader._Zui();
			reader._7uD();
			this.CertId._rVg(reader);
			this.StatusBytes = reader._NCe();
			this.Algorithm._wjh(reader);
			this.ThisUpdate = reader._Aji();
			reader._j8e();
			this.RawEncoding = reader._NCe();
		}
		public void EncodeTo(Asn1Writer writer)
		{
			// A non-empty RawEncoding is written unchanged rather than being rebuilt from the
			// fields.
			if (this.RawEncoding.Length != 0)
			{
				writer._OaF(this.RawEncoding);
				return;
			}
			writer._Zai();
			this.CertId._iXe(writer);
			this.Algorithm._dRH(writer);
			writer._oAA(this.ThisUpdate);
			writer._y0();
		}
	}
	internal class OcspResponse
	{
		public int ResponseStatus = -1;
		public OcspResponseBytes ResponseBytes;
		public byte[] RawData = Defaults.Standard;
		public void DecodeFrom(AsnReader reader)
		{
			reader._7uD();
			reader._Zui();
			// ResponseStatus stays -1 until decoded. The 160-tagged response bytes are optional,
			// and a following element with another tag is not read.
			this.ResponseStatus = reader._gPi();
			if (reader._wxc())
			{
				int tag = reader._Gyi();
				if (tag == 160)
				{
					reader._2Pf(tag);
					this.ResponseBytes = new OcspResponseBytes();
					this.ResponseBytes.DecodeFrom(reader);
					reader._DMC();
				}
			}
			reader._j8e();
			this.RawData = reader._NCe();
		}
		public void EncodeTo(Asn1Writer writer)
		{
			writer._Zai();
			writer._c2c(this.ResponseStatus);
			if (this.ResponseBytes != null)
			{
				writer._P7D(160);
				this.ResponseBytes.EncodeTo(writer);
				writer._kYG();
			}
			writer._y0();
		}
		/// <summary>
		/// Status 4 has no case and falls to the default text like any unlisted value.
		/// </summary>
		public string GetStatusMessage()
		{
			switch (this.ResponseStatus)
			{
			case 0:
				return "OK";
			case 1:
				return "Illegal confirmation request";
			case 2:
				return "Internal error in issuer";
			case 3:
				return "Try again later";
			case 5:
				return "Must sign the request";
			case 6:
				return "Request unauthorized";
			default:
				return "Unknown response status: " + this.ResponseStatus.ToString();
			}
		}
	}
	internal class OcspExtension
	{
		public string ExtensionId = "";
		public byte[] ExtensionValue = Defaults.Standard;
		public void DecodeFrom(AsnReader reader)
		{
			reader._Zui();
			this.ExtensionId = reader._iAg();
			this.ExtensionValue = reader._pQE();
			reader._j8e();
		}
		public void EncodeTo(Asn1Writer writer)
		{
			writer._Zai();
			writer._Jzb(this.ExtensionId);
			writer._OaF(this.ExtensionValue);
			writer._y0();
		}
	}
	internal class OcspResponseBytes
	{
		public const string BasicResponseOid = "1.3.6.1.5.5.7.48.1.1";
		public string ResponseType = "";
		public BasicOcspResponse BasicResponse = new BasicOcspResponse();
		public void DecodeFrom(AsnReader reader)
		{
			reader._Zui();
			this.ResponseType = reader._iAg();
			// Only the basic response OID is parsed; any other type throws, so a decoded object
			// always carries a parsed BasicResponse.
			if (this.ResponseType.Equals(OcspResponseBytes.BasicResponseOid))
			{
				reader._2Pf(4);
				this.BasicResponse.DecodeFrom(reader);
				reader._DMC();
			}
			else
			{
				throw new OAuthException(446, "Unsupported OCSP response type: " + this.ResponseType);
			}
			reader._j8e();
		}
		/// <summary>
		/// Writes the basic response under tag 4 whatever ResponseType holds.
		/// </summary>
		public void EncodeTo(Asn1Writer writer)
		{
			writer._Zai();
			writer._Jzb(this.ResponseType);
			writer._P7D(4);
			this.BasicResponse.EncodeTo(writer);
			writer._kYG();
			writer._y0();
		}
	}
	internal class BasicOcspResponse
	{
		public ResponderIdentifier ResponderId = new ResponderIdentifier();
		public AlgorithmIdentifier2 SignatureAlgorithm = new AlgorithmIdentifier2();
		public byte[] ResponseData = Defaults.Standard;
		public byte[] TbsBytes;
		public byte[] RawBytes = Defaults.Standard;
		public List<CertificateInfo> Certificates;
		public void DecodeFrom(AsnReader reader)
		{
			reader._7uD();
			reader._Zui();
			reader._7uD();
			this.ResponderId._Epc(reader);
			this.TbsBytes = reader._NCe();
			this.SignatureAlgorithm._wjh(reader);
			this.ResponseData = reader._Aji();
			// Certificates stay null unless more content follows ResponseData; in that case the
			// next element must be a 160-tagged sequence of certificates.
			if (reader._wxc())
			{
				reader._2Pf(160);
				this.Certificates = new List<CertificateInfo>();
				reader._Zui();
				while (reader._wxc())
				{
					CertificateInfo certificate = new CertificateInfo();
					certificate._M3b(reader);
					this.Certificates.Add(certificate);
				}
				reader._j8e();
				reader._DMC();
			}
			reader._j8e();
			this.RawBytes = reader._NCe();
		}
		public void EncodeTo(Asn1Writer writer)
		{
			// As in OcspSingleResponse, a non-empty RawBytes bypasses field encoding.
			if (this.RawBytes.Length != 0)
			{
				writer._OaF(this.RawBytes);
				return;
			}
			writer._Zai();
			this.ResponderId._wCF(writer);
			this.SignatureAlgorithm._dRH(writer);
			writer._oAA(this.ResponseData);
			if (this.Certificates != null)
			{
				writer._P7D(160);
				writer._Zai();
				for (int index = 0; index < this.Certificates.Count; index++)
				{
					this.Certificates[index]._wke(writer);
				}
				writer._y0();
				writer._kYG();
			}
			writer._y0();
		}
	}
}
