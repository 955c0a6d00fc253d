/*
 * Builds and sends three kinds of gateway requests from the shared field table. The first is a
 * SOAP envelope for customer and stored-card management. The second is a form request of
 * name~value| pairs for customer and recurring-billing operations. The third is a JSON request for
 * recurring plans, tokenizing and recurring payments. Each sender picks an operation from
 * GeneralTransactionType() and a second selector, assembles the body through its helpers,
 * configures the transport, runs the exchange and maps the reply from response.GetData(), so the
 * exchange must come after the body is built and the mapping after the exchange. Most helpers
 * write only into the buffer passed to them, while ApplyShippingAddress refills addressFields.
 */
using System;

namespace PaymentGateway
{
    internal sealed partial class CardFieldResolver : GatewayConnector
    {
        /// <summary>
        /// Sends one SOAP customer or stored-card request and maps the reply.
        /// GeneralTransactionType() 0, 1 and 2 choose create or add, update and delete, and 3 or
        /// any other value falls to the get operation. The return value stays 0, and failures
        /// surface only as GatewayException.
        /// </summary>
        protected internal int SendSoapRequest()
        {
            int result = 0;
            // envelope is built in place across the whole method; soapAction holds the action URI
            // for the header, and operation holds the operation name, which is needed twice: to
            // open the element in WriteClientCredentials and to close it after the switch.
            TextBuffer envelope = new TextBuffer();
            TextBuffer soapAction = new TextBuffer();
            TextBuffer operation = new TextBuffer();
            envelope.h("<?xml version=\"1.0\"?>\r\n");
            envelope.h("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n");
            envelope.h("<soap:Body>\r\n");
            TextBuffer headers;
            XmlResponseReader reader;
            // A PaymentWorkSuiteTransactionType() of 1 selects the customer operations; every
            // other value, not only 2, selects the stored-card operations below.
            if (PaymentWorkSuiteTransactionType() == 1)
            {
                switch (GeneralTransactionType())
                {
                    case 0:
                        operation.P("CreateCustomer");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/CreateCustomer");
                        // WriteClientCredentials opens the operation element and leaves it open,
                        // and the matching closing tag is written once after both switches, so
                        // each branch must call it exactly once and before its parameters element.
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<createCustomerParams>\r\n");
                        WriteCustomer(envelope);
                        WriteLocationIdentifier(envelope);
                        envelope.h("</createCustomerParams>\r\n");
                        break;
                    case 1:
                        operation.P("UpdateCustomer");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/UpdateCustomer");
                        // For update, delete and get, the value at index 60 is handed to
                        // billingContact.SetCustomerId before any XML is written; the create
                        // branch does not call it.
                        billingContact.SetCustomerId(GetFieldValue(60));
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<updateCustomerParams>\r\n");
                        WriteCustomer(envelope);
                        WriteLocationIdentifier(envelope);
                        envelope.h("</updateCustomerParams>\r\n");
                        break;
                    case 2:
                        operation.P("DeleteCustomer");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/DeleteCustomer");
                        billingContact.SetCustomerId(GetFieldValue(60));
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<deleteCustomerParams>\r\n");
                        WriteCustomerIdentifier(envelope);
                        envelope.h("</deleteCustomerParams>\r\n");
                        break;
                    // Case 3 shares its body with default, so any unrecognised type value still
                    // sends a GetCustomer request instead of failing.
                    case 3:
                    default:
                        operation.P("GetCustomer");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/GetCustomer");
                        billingContact.SetCustomerId(GetFieldValue(60));
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<getCustomerParams>\r\n");
                        WriteCustomerIdentifier(envelope);
                        envelope.h("</getCustomerParams>\r\n");
                        break;
                }
            }
            else
            {
                // Stored-card operations; add and update write the CreditCard element before
                // CustomerIdentifier, and every branch here writes a CustomerIdentifier, so keep
                // that sequence when adding an operation.
                switch (GeneralTransactionType())
                {
                    case 0:
                        operation.P("AddStoredCreditCard");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/AddStoredCreditCard");
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<addStoredCardParams>\r\n");
                        WriteCreditCard(envelope);
                        WriteCustomerIdentifier(envelope);
                        envelope.h("</addStoredCardParams>\r\n");
                        break;
                    case 1:
                        operation.P("UpdateStoredCreditCard");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/UpdateStoredCreditCard");
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<updateStoredCardParams>\r\n");
                        WriteCreditCard(envelope);
                        WriteCustomerIdentifier(envelope);
                        envelope.h("</updateStoredCardParams>\r\n");
                        break;
                    case 2:
                        operation.P("DeleteStoredCreditCard");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/DeleteStoredCreditCard");
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<deleteStoredCardParams>\r\n");
                        WriteCustomerIdentifier(envelope);
                        // Delete names the card by the value at index 60, sent as Token after the
                        // CustomerIdentifier, in the parameters namespace.
                        WriteElement(envelope, "Token", GetFieldValue(60), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement");
                        envelope.h("</deleteStoredCardParams>\r\n");
                        break;
                    case 3:
                    default:
                        operation.P("GetStoredCreditCard");
                        soapAction.P("http://3DSI.org/WebServices/CreditCardManagement/ICreditCardManagement/GetStoredCreditCard");
                        WriteClientCredentials(envelope, operation.K());
                        envelope.h("<getStoredCreditCardParams>\r\n");
                        WriteCustomerIdentifier(envelope);
                        // RetrieveCardNumber comes straight from the request values by name;
                        // WriteElement writes nothing when N reports 0 for it, so leaving it out
                        // sends no element.
                        WriteElement(envelope, "RetrieveCardNumber", FindRequestValue("RetrieveCardNumber"), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement");
                        WriteElement(envelope, "Token", GetFieldValue(60), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement");
                        envelope.h("</getStoredCreditCardParams>\r\n");
                        break;
                }
            }
            // billingContact is cleared only for type 3, after the envelope that may have used the
            // value set through SetCustomerId is complete.
            if (GeneralTransactionType() == 3)
            {
                billingContact.Reset();
            }
            headers = new TextBuffer();
            // Closes the operation element with the same name that WriteClientCredentials opened,
            // then Body and Envelope, so every branch ends with a complete document.
            envelope.h("</");
            envelope.h(operation.K());
            envelope.h(">\r\n");
            envelope.h("</soap:Body>\r\n");
            envelope.h("</soap:Envelope>\r\n");
            // The header text is SoapAction followed by the chosen action in quotes; when N of
            // Currency() is above 0, Currency() is added after a CRLF as a further header line.
            headers.P("SoapAction: \"");
            headers.h(soapAction.K());
            headers.h("\"");
            if (((StringHelper)this).N(Currency()) > 0)
            {
                headers.h("\r\n");
                headers.h(Currency());
            }
            // Header text, the text/xml content type and the finished envelope are passed to the
            // transport before ExecuteWithRecurring runs the exchange; moving the exchange above
            // these calls would send an unconfigured request.
            Ac(headers.K());
            Su("text/xml; charset=utf-8");
            SD(envelope.i());
            try
            {
                // A GatewayException from the exchange is caught so the body of the failed reply
                // can be examined before the error leaves this method.
                ExecuteWithRecurring();
            }
            catch (GatewayException ex)
            {
                // The failed reply is posted through PostForm and loaded into a fresh
                // XmlResponseReader; when reader.cD("") is true, a new GatewayException carries
                // ex.T() with reader.Wm() as its message, otherwise the caught exception is
                // rethrown.
                PostForm(response.GetData());
                reader = new XmlResponseReader(null, new object());
                reader.cc(true);
                reader.h(response.GetData());
                if (reader.cD(""))
                {
                    reader.cg("");
                    throw new GatewayException(ex.T(), reader.Wm());
                }
                throw ex;
            }
            // Both branches post the reply through PostForm and call UpdateStatus; only a type of
            // exactly 3 goes on to map the returned entity into ResultFields and addressFields.
            if (PaymentWorkSuiteTransactionType() == 1)
            {
                PostForm(response.GetData());
                UpdateStatus();
                if (GeneralTransactionType() == 3)
                {
                    // Fields are read under the Customer element two levels below Body, using
                    // positional [1] steps instead of the operation's response and result element
                    // names; the same prefix is then handed to ApplyShippingAddress.
                    ParseXmlResponseFields(base.ResultFields, response.GetData(), "/Envelope/Body/[1]/[1]/Customer/", 20);
                    ApplyShippingAddress("/Envelope/Body/[1]/[1]/Customer/");
                }
            }
            else
            {
                PostForm(response.GetData());
                UpdateStatus();
                if (GeneralTransactionType() == 3)
                {
                    // Stored-card get replies are read the same way, but under the CreditCard
                    // element instead of Customer.
                    ParseXmlResponseFields(base.ResultFields, response.GetData(), "/Envelope/Body/[1]/[1]/CreditCard/", 20);
                    ApplyShippingAddress("/Envelope/Body/[1]/[1]/CreditCard/");
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one element with its value between opening and closing name tags, or nothing at
        /// all when N of the value is 0, so optional values can be passed without checks at the
        /// call site. When N of the namespace is 0 the work goes to Encoder.E instead. The value is
        /// inserted as given, which lets callers nest markup built in another buffer, such as
        /// BillingAddress or LocationIdentifier content. Returns 0 in all paths except the
        /// Encoder.E one, which returns that call's result.
        /// </summary>
        private int WriteElement(TextBuffer buffer, string name, string value, string ns)
        {
            int result = 0;
            if (((StringHelper)this).N(value) == 0)
            {
                return 0;
            }
            if (((StringHelper)this).N(ns) == 0)
            {
                return ((GatewayTransaction2)this).Encoder.E(buffer, name, value);
            }
            buffer.h("<");
            buffer.h(name);
            buffer.h("");
            buffer.h(ns);
            buffer.h("\">");
            buffer.h(value);
            buffer.h("</");
            buffer.h(name);
            buffer.h(">\r\n");
            return result;
        }

        /// <summary>
        /// Opens the operation element in the service namespace and writes the clientCredentials
        /// block inside it. ClientCode comes from Token(); the next two elements take both name and
        /// value from the field table, index 1 first and then index 0. The operation element is
        /// left open for the caller to fill and close.
        /// </summary>
        private int WriteClientCredentials(TextBuffer buffer, string operation)
        {
            int result = 0;
            buffer.h("<");
            buffer.h(operation);
            buffer.h(" xmlns=\"http://3DSI.org/WebServices/CreditCardManagement\">\r\n");
            buffer.h("<clientCredentials>");
            WriteElement(buffer, "ClientCode", Token(), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            WriteElement(buffer, GetFieldName(1), GetFieldValue(1), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            WriteElement(buffer, GetFieldName(0), GetFieldValue(0), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            buffer.h("</clientCredentials>");
            return result;
        }

        /// <summary>
        /// Writes the Customer parameter element for create and update. Address children are first
        /// built in inner through Encoder.E and then wrapped as BillingAddress or ShippingAddress
        /// by WriteElement, which drops the wrapper whenever N of the built content is 0. The
        /// literal element names here run in alphabetical order, the member order a
        /// DataContract-based service uses by default, so keep new elements in their sorted place.
        /// </summary>
        private int WriteCustomer(TextBuffer buffer)
        {
            int result = 0;
            // inner is reused for the billing and the shipping block, with a() called on it before
            // each; keep that call when adding another block.
            TextBuffer inner = new TextBuffer();
            TextBuffer ns = new TextBuffer();
            // ns is the Definitions namespace given to every child element, while the Customer
            // element itself is declared in the CreditCardManagement parameters namespace.
            ns.P("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            buffer.h("<Customer xmlns=\"http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement\">");
            // The index order 27, 28, 29, 32, 31, 30 is the order the children appear in the
            // output; it is not ascending, so keep it as it stands when editing.
            inner.a();
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(27), GetFieldValue(27));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(28), GetFieldValue(28));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(29), GetFieldValue(29));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(32), GetFieldValue(32));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(31), GetFieldValue(31));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(30), GetFieldValue(30));
            WriteElement(buffer, "BillingAddress", inner.K(), ns.K());
            // Code takes the value at index 24, the same value WriteCustomerIdentifier sends as
            // CustomerCode.
            WriteElement(buffer, "Code", GetFieldValue(24), ns.K());
            // Values looked up by name (DisplayTransactionInfo, IsDefault, IsShared,
            // TransactionInfo, Url) are optional; when one is missing and N reports 0,
            // WriteElement writes no element for it.
            WriteElement(buffer, "DisplayTransactionInfo", FindRequestValue("DisplayTransactionInfo"), ns.K());
            WriteElement(buffer, GetFieldName(35), GetFieldValue(35), ns.K());
            WriteElement(buffer, "IsDefault", FindRequestValue("IsDefault"), ns.K());
            WriteElement(buffer, "IsShared", FindRequestValue("IsShared"), ns.K());
            // Name is taken from index 7, the same value WriteCreditCard sends as NameOnCard.
            WriteElement(buffer, "Name", GetFieldValue(7), ns.K());
            WriteElement(buffer, GetFieldName(34), GetFieldValue(34), ns.K());
            // The shipping block uses indices 38 to 43 in the same shuffled order as billing's 27
            // to 32: 38, 39, 40, 43, 42, 41.
            inner.a();
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(38), GetFieldValue(38));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(39), GetFieldValue(39));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(40), GetFieldValue(40));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(43), GetFieldValue(43));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(42), GetFieldValue(42));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(41), GetFieldValue(41));
            WriteElement(buffer, "ShippingAddress", inner.K(), ns.K());
            WriteElement(buffer, "TransactionInfo", FindRequestValue("TransactionInfo"), ns.K());
            WriteElement(buffer, "Url", FindRequestValue("Url"), ns.K());
            buffer.h("</Customer>");
            return result;
        }

        /// <summary>
        /// Writes the CreditCard parameter element for add and update stored-card requests. The
        /// element order is the billing address, indices 4 and 8, a nested Cardholder block, index
        /// 2, the formatted index 3, the name on card and the shipping address. Optional settings
        /// follow, ending with the Token at index 60.
        /// </summary>
        private int WriteCreditCard(TextBuffer buffer)
        {
            int result = 0;
            TextBuffer inner = new TextBuffer();
            TextBuffer ns = new TextBuffer();
            ns.P("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            buffer.h("<CreditCard xmlns=\"http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement\">");
            inner.a();
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(27), GetFieldValue(27));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(28), GetFieldValue(28));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(29), GetFieldValue(29));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(32), GetFieldValue(32));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(31), GetFieldValue(31));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(30), GetFieldValue(30));
            WriteElement(buffer, "BillingAddress", inner.K(), ns.K());
            WriteElement(buffer, GetFieldName(4), GetFieldValue(4), ns.K());
            WriteElement(buffer, GetFieldName(8), GetFieldValue(8), ns.K());
            inner.a();
            // Index 33 is wrapped in an extra Email element only when N reports it as non-empty,
            // so no empty Email wrapper is produced.
            if (((StringHelper)this).N(GetFieldValue(33)) > 0)
            {
                inner.h("<Email>");
                ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(33), GetFieldValue(33));
                inner.h("</Email>");
            }
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(35), GetFieldValue(35));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(25), GetFieldValue(25));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(26), GetFieldValue(26));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(34), GetFieldValue(34));
            WriteElement(buffer, "Cardholder", inner.K(), ns.K());
            WriteElement(buffer, GetFieldName(2), GetFieldValue(2), ns.K());
            // Index 3 is not sent raw: its element name comes from the field table, but its value
            // comes from FormatExpirationDate(3).
            WriteElement(buffer, GetFieldName(3), FormatExpirationDate(3), ns.K());
            WriteElement(buffer, "NameOnCard", GetFieldValue(7), ns.K());
            inner.a();
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(38), GetFieldValue(38));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(39), GetFieldValue(39));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(40), GetFieldValue(40));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(43), GetFieldValue(43));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(42), GetFieldValue(42));
            ((GatewayTransaction2)this).Encoder.E(inner, GetFieldName(41), GetFieldValue(41));
            WriteElement(buffer, "ShippingAddress", inner.K(), ns.K());
            WriteElement(buffer, "DisplayNotesDuringTransaction", FindRequestValue("DisplayNotesDuringTransaction"), ns.K());
            WriteElement(buffer, "FriendlyName", FindRequestValue("FriendlyName"), ns.K());
            WriteElement(buffer, GetFieldName(58), GetFieldValue(58), ns.K());
            // Token is index 60, the same value the delete and get card requests send, so an
            // update addresses the stored card by it.
            WriteElement(buffer, "Token", GetFieldValue(60), ns.K());
            buffer.h("</CreditCard>");
            return result;
        }

        /// <summary>
        /// Wraps LocationCode, taken from SessionKey(), and MerchantCode, taken from
        /// TrackingNumber(), in a LocationIdentifier element in the parameters namespace.
        /// WriteElement omits the wrapper whenever N of the inner content is 0.
        /// </summary>
        private int WriteLocationIdentifier(TextBuffer buffer)
        {
            int result = 0;
            TextBuffer inner = new TextBuffer();
            TextBuffer ns = new TextBuffer();
            ns.P("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            inner.a();
            WriteElement(inner, "LocationCode", SessionKey(), ns.K());
            WriteElement(inner, "MerchantCode", TrackingNumber(), ns.K());
            WriteElement(buffer, "LocationIdentifier", inner.K(), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement");
            return result;
        }

        /// <summary>
        /// Same shape as WriteLocationIdentifier, with CustomerCode from index 24 placed before
        /// LocationCode and MerchantCode, all inside a CustomerIdentifier element.
        /// </summary>
        private int WriteCustomerIdentifier(TextBuffer buffer)
        {
            int result = 0;
            TextBuffer inner = new TextBuffer();
            TextBuffer ns = new TextBuffer();
            ns.P("http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Definitions");
            inner.a();
            WriteElement(inner, "CustomerCode", GetFieldValue(24), ns.K());
            WriteElement(inner, "LocationCode", SessionKey(), ns.K());
            WriteElement(inner, "MerchantCode", TrackingNumber(), ns.K());
            WriteElement(buffer, "CustomerIdentifier", inner.K(), "http://schemas.datacontract.org/2004/07/ThreeDelta.Web.Services.ECLinx.Parameters.CreditCardManagement");
            return result;
        }

        /// <summary>
        /// Refills addressFields from the parsed reply. Reset() runs first, so no earlier address
        /// survives. Each ShippingAddress child under basePath is then read through
        /// GetPropertySafe, with path.P(basePath) called again before each suffix is added. The
        /// return value stays 0.
        /// </summary>
        private int ApplyShippingAddress(string basePath)
        {
            int result = 0;
            TextBuffer path = new TextBuffer();
            addressFields.Reset();
            path.P(basePath);
            path.h("ShippingAddress/AddressLine1");
            addressFields.SetAddress(base.GetPropertySafe(path.K()));
            path.P(basePath);
            path.h("ShippingAddress/AddressLine2");
            addressFields.SetAddress2(base.GetPropertySafe(path.K()));
            path.P(basePath);
            path.h("ShippingAddress/City");
            addressFields.SetCity(base.GetPropertySafe(path.K()));
            path.P(basePath);
            path.h("ShippingAddress/PostalCode");
            addressFields.SetZip(base.GetPropertySafe(path.K()));
            path.P(basePath);
            path.h("ShippingAddress/CountryCode");
            addressFields.SetState(base.GetPropertySafe(path.K()));
            path.P(basePath);
            path.h("ShippingAddress/StateProvinceCode");
            addressFields.SetCountry(base.GetPropertySafe(path.K()));
            return result;
        }

        /// <summary>
        /// Builds a PARMLIST of WriteFormField pairs, sends it with ExecuteWithFallback and maps
        /// the reply. Every request carries indices 0 and 1, TERMS set to Y, and index 62.
        /// PayTraceTransactionType() 0 selects customer operations and 1 selects recurring-billing
        /// operations; GeneralTransactionType() 0 means create, 1 update and 2 delete. Any other
        /// combination throws GatewayException 593 before anything is sent.
        /// </summary>
        private int BuildFormRequest()
        {
            int result = 0;
            TextBuffer form = new TextBuffer();
            this.WriteFormField(form, GetFieldName(0), GetFieldValue(0));
            this.WriteFormField(form, GetFieldName(1), GetFieldValue(1));
            this.WriteFormField(form, "TERMS", "Y");
            this.WriteFormField(form, GetFieldName(62), GetFieldValue(62));
            int index;
            if (PayTraceTransactionType() == 0)
            {
                if (GeneralTransactionType() == 0 || GeneralTransactionType() == 1)
                {
                    if (GeneralTransactionType() == 0)
                    {
                        // Create sends index 24 as CUSTID; update sends index 60 as CUSTID and
                        // index 24 as NEWCUSTID.
                        this.WriteFormField(form, GetFieldName(54), "CreateCustomer");
                        this.WriteFormField(form, "CUSTID", GetFieldValue(24));
                    }
                    else
                    {
                        this.WriteFormField(form, GetFieldName(54), "UpdateCustomer");
                        this.WriteFormField(form, "CUSTID", GetFieldValue(60));
                        this.WriteFormField(form, "NEWCUSTID", GetFieldValue(24));
                    }
                    // When HasPaymentData() is true, indices 14, 13 and 18 are sent in place of
                    // indices 4, 2, 3, 5, 7, 9 and 10; a request never carries both groups.
                    if (HasPaymentData())
                    {
                        this.WriteFormField(form, GetFieldName(14), GetFieldValue(14));
                        this.WriteFormField(form, GetFieldName(13), GetFieldValue(13));
                        this.WriteFormField(form, GetFieldName(18), GetFieldValue(18));
                    }
                    else
                    {
                        this.WriteFormField(form, GetFieldName(4), GetFieldValue(4));
                        this.WriteFormField(form, GetFieldName(2), GetFieldValue(2));
                        this.WriteFormField(form, GetFieldName(3), GetFieldValue(3));
                        this.WriteFormField(form, GetFieldName(5), GetFieldValue(5));
                        this.WriteFormField(form, GetFieldName(7), GetFieldValue(7));
                        this.WriteFormField(form, GetFieldName(9), GetFieldValue(9));
                        this.WriteFormField(form, GetFieldName(10), GetFieldValue(10));
                    }
                    // Indices 27 to 33, 36 and 38 to 43 go out for both create and update;
                    // WriteFormField drops any of them whose value N reports as 0.
                    this.WriteFormField(form, GetFieldName(27), GetFieldValue(27));
                    this.WriteFormField(form, GetFieldName(28), GetFieldValue(28));
                    this.WriteFormField(form, GetFieldName(29), GetFieldValue(29));
                    this.WriteFormField(form, GetFieldName(30), GetFieldValue(30));
                    this.WriteFormField(form, GetFieldName(31), GetFieldValue(31));
                    this.WriteFormField(form, GetFieldName(32), GetFieldValue(32));
                    this.WriteFormField(form, GetFieldName(33), GetFieldValue(33));
                    this.WriteFormField(form, GetFieldName(36), GetFieldValue(36));
                    this.WriteFormField(form, GetFieldName(38), GetFieldValue(38));
                    this.WriteFormField(form, GetFieldName(39), GetFieldValue(39));
                    this.WriteFormField(form, GetFieldName(40), GetFieldValue(40));
                    this.WriteFormField(form, GetFieldName(41), GetFieldValue(41));
                    this.WriteFormField(form, GetFieldName(42), GetFieldValue(42));
                    this.WriteFormField(form, GetFieldName(43), GetFieldValue(43));
                }
                else
                {
                    // Customer deletion sends only index 60 as CUSTID. Unlike SendSoapRequest, any
                    // type other than 0, 1 or 2 throws here instead of falling back to a lookup.
                    if (GeneralTransactionType() == 2)
                    {
                        this.WriteFormField(form, GetFieldName(54), "DeleteCustomer");
                        this.WriteFormField(form, "CUSTID", GetFieldValue(60));
                    }
                    else
                    {
                        throw new GatewayException(593, "Invalid Transaction Type for Customer PayTraceTransactionType.");
                    }
                }
            }
            else
            {
                if (PayTraceTransactionType() == 1)
                {
                    if (GeneralTransactionType() == 0 || GeneralTransactionType() == 1)
                    {
                        if (GeneralTransactionType() == 0)
                        {
                            // Recurring create sends TRANXTYPE Sale and index 50 as START; update
                            // sends index 60 as RECURID and index 50 as NEXT. Both then send index
                            // 56 as CUSTID and indices 48, 49, 46 and 58.
                            this.WriteFormField(form, GetFieldName(54), "CreateRecur");
                            this.WriteFormField(form, "TRANXTYPE", "Sale");
                            this.WriteFormField(form, "START", GetFieldValue(50));
                        }
                        else
                        {
                            this.WriteFormField(form, GetFieldName(54), "UpdateRecur");
                            this.WriteFormField(form, "RECURID", GetFieldValue(60));
                            this.WriteFormField(form, "NEXT", GetFieldValue(50));
                        }
                        this.WriteFormField(form, "CUSTID", GetFieldValue(56));
                        this.WriteFormField(form, GetFieldName(48), GetFieldValue(48));
                        this.WriteFormField(form, GetFieldName(49), GetFieldValue(49));
                        this.WriteFormField(form, GetFieldName(46), GetFieldValue(46));
                        this.WriteFormField(form, GetFieldName(58), GetFieldValue(58));
                    }
                    else
                    {
                        if (GeneralTransactionType() == 2)
                        {
                            this.WriteFormField(form, GetFieldName(54), "DeleteRecur");
                            // Recurring deletion sends exactly one identifier: index 56 as CUSTID
                            // when N of ApiLoginId() is 0, otherwise index 60 as RECURID.
                            if (((StringHelper)this).N(this.ApiLoginId()) == 0)
                            {
                                this.WriteFormField(form, "CUSTID", GetFieldValue(56));
                            }
                            else
                            {
                                this.WriteFormField(form, "RECURID", GetFieldValue(60));
                            }
                        }
                        else
                        {
                            throw new GatewayException(593, "Invalid Transaction Type for Recurring Billing PayTraceTransactionType.");
                        }
                    }
                }
                else
                {
                    throw new GatewayException(593, "Invalid PayTraceTransactionType value specified.");
                }
            }
            // Every extra request key and value is written after the operation fields, so a
            // request key may repeat a name already written; WriteFormField skips it only when N
            // reports its value as 0.
            for (index = 0; index < GetRequestKeyCount(); ++index)
            {
                this.WriteFormField(form, GetRequestKey(index), this.GetRequestValue(index));
            }
            // INTEGRATORID from ClientId() is always the last pair. The whole text is then passed
            // to S under the name PARMLIST before ExecuteWithFallback runs.
            this.WriteFormField(form, "INTEGRATORID", ClientId());
            this.S("PARMLIST", form.K());
            ExecuteWithFallback();
            // ParseResponse fills the response fields through OnFieldValue, and UpdateStatus is
            // called only after that.
            ParseResponse(response.GetData());
            UpdateStatus();
            return result;
        }

        /// <summary>
        /// Writes the name, then ~, then the value, then | into the buffer, so calls in a row
        /// produce name~value|name~value|. Nothing is written when N of the value is 0. Values go
        /// in as given, and ~ and | are the only delimiters ParseResponse looks for. Always returns
        /// 0.
        /// </summary>
        private int WriteFormField(TextBuffer buffer, string name, string value)
        {
            int result = 0;
            if (((StringHelper)this).N(value) == 0)
            {
                return 0;
            }
            buffer.h(name);
            buffer.h("~");
            buffer.h(value);
            buffer.h("|");
            return result;
        }

        /// <summary>
        /// Splits a reply into parallel names and values lists at the | and ~ positions that T
        /// reports, then maps recognised names onto response fields by index through OnFieldValue.
        /// If the text is empty, or Vb finds no | or no ~, it sets index 9 to -1 and index 10 to a
        /// null-response message and returns.
        /// </summary>
        private int ParseResponse(string data)
        {
            int result = 0;
            TextBuffer text = new TextBuffer();
            text.P(data);
            StringList names;
            StringList values;
            int start, end, separator;
            TextBuffer part;
            int dot, index;
            if (!(text.o() > 0 && text.Vb('|') >= 0 && text.Vb('~') >= 0))
            {
                OnFieldValue(9, "-1");
                OnFieldValue(10, "The response from the PayTrace API was null.");
                return 0;
            }
            // names and values stay parallel: each pass of the loop adds one entry to both, so
            // position i in one belongs to position i in the other.
            names = new StringList();
            values = new StringList();
            start = -1;
            end = -1;
            separator = -1;
            part = new TextBuffer();
            // start is one past the previous end. end is T's result for | from start, and the loop
            // stops when that is -1. separator is T's result for ~ from start, and F cuts start to
            // separator for the name and separator + 1 to end for the value.
            while (end < text.o())
            {
                start = end + 1;
                if (start == -1)
                {
                    break;
                }
                end = text.T('|', start);
                if (end == -1)
                {
                    break;
                }
                separator = text.T('~', start);
                part.P(text.K());
                part.F(start, separator);
                names.o(part.K());
                part.P(text.K());
                part.F(separator + 1, end);
                values.o(part.K());
            }
            dot = -1;
            // The checks run as an if-else chain, so the first match wins: ERROR and RESPONSE are
            // tested before the ResponseFields entries 2, 5, 3, 12, 4 and 7, and each matched
            // entry is copied to the response field of the same index. A name that appears twice
            // calls OnFieldValue twice for the same index, and the later call comes last.
            for (index = 0; index < names.L(); ++index)
            {
                if (this.o("ERROR", names.G(index)) == 0)
                {
                    part.P(values.G(index));
                    // An ERROR value is split only when Vb reports a . at a position above 0. The
                    // part before it goes to both index 9 and index 0, and the part after it goes
                    // to index 10.
                    dot = part.Vb('.');
                    if (dot > 0)
                    {
                        part.P(values.G(index));
                        part.F(0, dot);
                        OnFieldValue(9, part.K());
                        part.P(values.G(index));
                        part.F(0, dot);
                        OnFieldValue(0, part.K());
                        part.P(values.G(index));
                        part.R(dot + 1);
                        part.m();
                        OnFieldValue(10, part.K());
                    }
                    else
                    {
                        // Without such a dot, the whole ERROR value goes to indices 9 and 0, and
                        // index 10 is not set.
                        OnFieldValue(9, values.G(index));
                        OnFieldValue(0, values.G(index));
                    }
                }
                else if (this.o("RESPONSE", names.G(index)) == 0)
                {
                    part.P(values.G(index));
                    // A RESPONSE value with a dot above position 0 is split the same way, but into
                    // index 8 and index 0 with the remainder at index 1.
                    dot = part.Vb('.');
                    if (dot > 0)
                    {
                        part.P(values.G(index));
                        part.F(0, dot);
                        OnFieldValue(8, part.K());
                        part.P(values.G(index));
                        part.F(0, dot);
                        OnFieldValue(0, part.K());
                        part.P(values.G(index));
                        part.R(dot + 1);
                        part.m();
                        OnFieldValue(1, part.K());
                    }
                    else
                    {
                        // Without a dot, RESPONSE sets only index 8 and leaves 0 and 1 untouched,
                        // unlike the ERROR fallback, which also sets index 0.
                        OnFieldValue(8, values.G(index));
                    }
                }
                else if (this.o(base.ResponseFields.G(2), names.G(index)) == 0)
                {
                    OnFieldValue(2, values.G(index));
                }
                else if (this.o(base.ResponseFields.G(5), names.G(index)) == 0)
                {
                    OnFieldValue(5, values.G(index));
                }
                else if (this.o(base.ResponseFields.G(3), names.G(index)) == 0)
                {
                    OnFieldValue(3, values.G(index));
                }
                else if (this.o(base.ResponseFields.G(12), names.G(index)) == 0)
                {
                    OnFieldValue(12, values.G(index));
                }
                else if (this.o(base.ResponseFields.G(4), names.G(index)) == 0)
                {
                    OnFieldValue(4, values.G(index));
                }
                else if (this.o(base.ResponseFields.G(7), names.G(index)) == 0)
                {
                    OnFieldValue(7, values.G(index));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a JSON body for one of five operations chosen by PayWiserRequestType(). With
        /// GeneralTransactionType() 0, the values 0, 1 and 2 add CreateRecurringPlan, Tokenize or
        /// StartRecurringPayment to the gateway URL. With any other type, 3 and 4 add
        /// TerminateRecurringPlan or TerminateRecurringPayment. Any other pairing throws
        /// GatewayException 593 before sending, and after the exchange only the Tokenize reply is
        /// mapped here.
        /// </summary>
        private int SendJsonRequest()
        {
            int result = 0;
            TextBuffer url = new TextBuffer();
            TextBuffer json = new TextBuffer();
            TextBuffer schedule = new TextBuffer();
            TextBuffer pattern = new TextBuffer();
            TextBuffer scratch = new TextBuffer();
            // The operation name is added to GetGatewayURL(), with a / inserted when Vm("/") is
            // false; SetGatewayURL is later given the combined text.
            url.P(this.GetGatewayURL());
            if (!url.Vm("/"))
            {
                url.h("/");
            }
            json.h("{");
            ((GatewayTransaction2)this).Encoder.y(json, GetFieldName(56), GetFieldValue(56));
            int choice;
            if (GeneralTransactionType() == 0)
            {
                // choice is reused below for N of index 49; the outer switch has already taken its
                // value, so the reuse does not change which case runs.
                choice = PayWiserRequestType();
                switch (choice)
                {
                    case 0:
                        url.h("CreateRecurringPlan");
                        ((GatewayTransaction2)this).Encoder.y(json, GetFieldName(58), GetFieldValue(58));
                        if (((StringHelper)this).N(FindRequestValue("StatementText")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, "StatementText", FindRequestValue("StatementText"));
                        }
                        if (((StringHelper)this).N(FindRequestValue("StatementDescription")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, "StatementDescription", FindRequestValue("StatementDescription"));
                        }
                        // A non-empty PlanCode() is sent as PlanPattern as given. Only when N of
                        // it is 0 is a pattern composed from index 50, index 51, the padded index
                        // 49 and the frequency.
                        if (((StringHelper)this).N(PlanCode()) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, "PlanPattern", PlanCode());
                        }
                        else
                        {
                            schedule.h(GetFieldValue(50));
                            if (((StringHelper)this).N(GetFieldValue(51)) > 0)
                            {
                                schedule.h(GetFieldValue(51));
                            }
                            else
                            {
                                schedule.h("");
                            }
                            // The padding depends on N of index 49: 1 gives three leading zeros, 2
                            // gives two, 3 gives one and 4 gives none. Any other result, including
                            // 0, throws 593, so a composed pattern needs index 49.
                            choice = ((StringHelper)this).N(GetFieldValue(49));
                            switch (choice)
                            {
                                case 1:
                                    schedule.h("000");
                                    schedule.h(GetFieldValue(49));
                                    break;
                                case 2:
                                    schedule.h("00");
                                    schedule.h(GetFieldValue(49));
                                    break;
                                case 3:
                                    schedule.h("0");
                                    schedule.h(GetFieldValue(49));
                                    break;
                                case 4:
                                    schedule.h(GetFieldValue(49));
                                    break;
                                default:
                                    throw new GatewayException(593, "Invalid length for TotalPayments property.");
                            }
                            // Daily and SemiMonthly give a D pattern ending in 001 or 015. Weekly,
                            // BiWeekly and FourWeeks give a W pattern ending in 001, 002 or 004.
                            // For example, Weekly gives the pieces W, the schedule text, 02 and
                            // 001, in that order.
                            if (this.o(frequencyProvider.GetFrequency(), "Daily") == 0 || this.o(frequencyProvider.GetFrequency(), "SemiMonthly") == 0)
                            {
                                pattern.h("D");
                                pattern.h(schedule.K());
                                pattern.h("02");
                                if (this.o(frequencyProvider.GetFrequency(), "Daily") == 0)
                                {
                                    pattern.h("001");
                                }
                                if (this.o(frequencyProvider.GetFrequency(), "SemiMonthly") == 0)
                                {
                                    pattern.h("015");
                                }
                            }
                            else if (this.o(frequencyProvider.GetFrequency(), "Weekly") == 0 || this.o(frequencyProvider.GetFrequency(), "BiWeekly") == 0 || this.o(frequencyProvider.GetFrequency(), "FourWeeks") == 0)
                            {
                                pattern.h("W");
                                pattern.h(schedule.K());
                                pattern.h("02");
                                pattern.h("");
                                if (this.o(frequencyProvider.GetFrequency(), "Weekly") == 0)
                                {
                                    pattern.h("001");
                                }
                                if (this.o(frequencyProvider.GetFrequency(), "BiWeekly") == 0)
                                {
                                    pattern.h("002");
                                }
                                if (this.o(frequencyProvider.GetFrequency(), "FourWeeks") == 0)
                                {
                                    pattern.h("004");
                                }
                            }
                            else if (this.o(frequencyProvider.GetFrequency(), "Monthly") == 0 || this.o(frequencyProvider.GetFrequency(), "BiMonthly") == 0 || this.o(frequencyProvider.GetFrequency(), "Quarterly") == 0 || this.o(frequencyProvider.GetFrequency(), "SemiAnnually") == 0)
                            {
                                pattern.h("M");
                                pattern.h(schedule.K());
                                pattern.h("0");
                                pattern.h("2");
                                scratch.a();
                                scratch.P(GetFieldValue(50));
                                scratch.R(6);
                                pattern.h(scratch.K());
                                pattern.h("ZZ");
                                pattern.h("000");
                                if (this.o(frequencyProvider.GetFrequency(), "Monthly") == 0)
                                {
                                    pattern.h("001");
                                }
                                if (this.o(frequencyProvider.GetFrequency(), "BiMonthly") == 0)
                                {
                                    pattern.h("002");
                                }
                                if (this.o(frequencyProvider.GetFrequency(), "Quarterly") == 0)
                                {
                                    pattern.h("003");
                                }
                                if (this.o(frequencyProvider.GetFrequency(), "SemiAnnually") == 0)
                                {
                                    pattern.h("006");
                                }
                            }
                            else if (this.o(frequencyProvider.GetFrequency(), "Annually") == 0)
                            {
                                pattern.h("Y");
                                pattern.h(schedule.K());
                                pattern.h("0");
                                pattern.h("2");
                                scratch.a();
                                scratch.P(GetFieldValue(50));
                                scratch.R(6);
                                pattern.h(scratch.K());
                                scratch.a();
                                scratch.P(GetFieldValue(50));
                                scratch.F(4, 6);
                                pattern.h(scratch.K());
                                pattern.h("ZZZ");
                                pattern.h("000");
                            }
                            ((GatewayTransaction2)this).Encoder.y(json, "PlanPattern", pattern.K());
                        }
                        ((GatewayTransaction2)this).Encoder.V(json, "IsRecurring", FindRequestValue("IsRecurring"), false, true);
                        // IsRecurring, MaxRetryCount and PaymentHour, the last from Location(), go
                        // through Encoder.V with the flags false, true, while RenewYearly uses
                        // false, false and is sent only when present; keep each call's flags when
                        // copying one. Sku() supplies RetryPattern only when it is non-empty.
                        if (((StringHelper)this).N(Sku()) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, "RetryPattern", Sku());
                        }
                        ((GatewayTransaction2)this).Encoder.V(json, "MaxRetryCount", FindRequestValue("MaxRetryCount"), false, true);
                        ((GatewayTransaction2)this).Encoder.V(json, "PaymentHour", Location(), false, true);
                        if (((StringHelper)this).N(FindRequestValue("RenewYearly")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.V(json, "RenewYearly", FindRequestValue("RenewYearly"), false, false);
                        }
                        break;
                    case 1:
                        // Tokenize sends indices 7 and 4 and FormatExpirationDate(2). When
                        // ThreeDSecureData is present, index 5 goes through Encoder.y and
                        // ThreeDSecureData through V with false, false; otherwise index 5 goes
                        // through V with true, false.
                        url.h("Tokenize");
                        ((GatewayTransaction2)this).Encoder.y(json, GetFieldName(7), GetFieldValue(7));
                        ((GatewayTransaction2)this).Encoder.y(json, GetFieldName(4), GetFieldValue(4));
                        ((GatewayTransaction2)this).Encoder.y(json, GetFieldName(2), FormatExpirationDate(2));
                        if (((StringHelper)this).N(FindRequestValue("ThreeDSecureData")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, GetFieldName(5), GetFieldValue(5));
                            ((GatewayTransaction2)this).Encoder.V(json, "ThreeDSecureData", FindRequestValue("ThreeDSecureData"), false, false);
                        }
                        else
                        {
                            ((GatewayTransaction2)this).Encoder.V(json, GetFieldName(5), GetFieldValue(5), true, false);
                        }
                        break;
                    case 2:
                        url.h("StartRecurringPayment");
                        SetPhone("yyyy-MM-dd");
                        ((GatewayTransaction2)this).Encoder.y(json, "CardToken", Region());
                        if (((StringHelper)this).N(FindRequestValue("MonetaAgreementID")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, "MonetaAgreementID", FindRequestValue("MonetaAgreementID"));
                        }
                        if (((StringHelper)this).N(FindRequestValue("SepaCreditorMandateID")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.y(json, "SepaCreditorMandateID", FindRequestValue("SepaCreditorMandateID"));
                        }
                        ((GatewayTransaction2)this).Encoder.y(json, "Currency", this.GetCurrencyCode());
                        // scratch collects the nested object passed whole as RecurringPayment. Its
                        // first member is named by index 60 but takes its value from
                        // ServiceName(). Indices 50, 51, 46 and 59, the statement texts and
                        // AdjustPlanWithStartDate follow, and the closing } is written before it
                        // is handed to V.
                        scratch.a();
                        scratch.h("{");
                        ((GatewayTransaction2)this).Encoder.y(scratch, GetFieldName(60), ServiceName());
                        ((GatewayTransaction2)this).Encoder.y(scratch, GetFieldName(50), GetFieldValue(50));
                        ((GatewayTransaction2)this).Encoder.y(scratch, GetFieldName(51), GetFieldValue(51));
                        if (((StringHelper)this).N(FindRequestValue("InstallmentTotalValue")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.V(json, "InstallmentTotalValue", FindRequestValue("InstallmentTotalValue"), false, true);
                        }
                        if (((StringHelper)this).N(FindRequestValue("DownPaymentValue")) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.V(json, "DownPaymentValue", FindRequestValue("DownPaymentValue"), false, true);
                        }
                        if (((StringHelper)this).N(GetFieldValue(52)) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.V(json, GetFieldName(52), GetFieldValue(52), false, true);
                        }
                        if (((StringHelper)this).N(GetFieldValue(53)) > 0)
                        {
                            ((GatewayTransaction2)this).Encoder.V(json, GetFieldName(53), GetFieldValue(53), false, true);
                        }
                        ((GatewayTransaction2)this).Encoder.V(scratch, GetFieldName(46), GetFieldValue(46), false, true);
                        ((GatewayTransaction2)this).Encoder.y(scratch, GetFieldName(59), GetFieldValue(59));
                        ((GatewayTransaction2)this).Encoder.y(scratch, "StatementText", FindRequestValue("StatementText"));
                        ((GatewayTransaction2)this).Encoder.y(scratch, "StatementDescription", FindRequestValue("StatementDescription"));
                        ((GatewayTransaction2)this).Encoder.V(scratch, "AdjustPlanWithStartDate", FindRequestValue("AdjustPlanWithStartDate"), false, false);
                        scratch.h("}");
                        ((GatewayTransaction2)this).Encoder.V(json, "RecurringPayment", scratch.K(), false, false);
                        break;
                    default:
                        throw new GatewayException(593, "Invalid PayWiserRequestType for this method. See help for valid values.");
                }
            }
            else
            {
                choice = PayWiserRequestType();
                switch (choice)
                {
                    case 3:
                        url.h("TerminateRecurringPlan");
                        ((GatewayTransaction2)this).Encoder.V(json, "RecurringPlanID", GetFieldValue(60), true, false);
                        break;
                    case 4:
                        url.h("TerminateRecurringPayment");
                        ((GatewayTransaction2)this).Encoder.y(json, "RecurringReferenceID", GetFieldValue(60));
                        ((GatewayTransaction2)this).Encoder.V(json, "TerminationReason", FindRequestValue("TerminationReason"), true, false);
                        break;
                    default:
                        throw new GatewayException(593, "Invalid PayWiserRequestType for this method. See help for valid values.");
                }
            }
            // The closing brace is written after every branch that did not throw. The transport
            // then receives text/plain, the JSON body, GetMerchantLogin() through Sy and
            // GetMerchantPassword() through Sx, and the built URL, all before ExecuteWithRecurring
            // runs.
            json.h("}");
            Su("text/plain");
            SD(json.i());
            Sy(GetMerchantLogin());
            Sx(this.GetMerchantPassword());
            SetGatewayURL(url.K());
            ExecuteWithRecurring();
            PostJson(response.GetData());
            if (PayWiserRequestType() == 1)
            {
                // When JsonDocument.L("/json/") is true, TransactionStatusCode fills the approval
                // code, code and error code, and approved is set only when R compares it with
                // 20000 and gives 0. BankReferenceID goes to SetRegion, PGReferenceID goes to
                // SetRootPath and the transaction id, and TransactionStatusDescription fills both
                // the text and the error text. Any exception while mapping is swallowed, and
                // whatever was set before it stays.
                if (JsonDocument.L("/json/"))
                {
                    try
                    {
                        JsonDocument.aX("/json/");
                        response.SetApprovalCode(base.GetPropertySafe("TransactionStatusCode"));
                        if (R(response.GetApprovalCode(), "20000") == 0)
                        {
                            response.SetApproved(true);
                        }
                        response.SetCode(base.GetPropertySafe("TransactionStatusCode"));
                        response.SetErrorCode(base.GetPropertySafe("TransactionStatusCode"));
                        this.SetRegion(base.GetPropertySafe("BankReferenceID"));
                        SetRootPath(base.GetPropertySafe("PGReferenceID"));
                        response.SetErrorCode(base.GetPropertySafe("TransactionStatusCode"));
                        response.SetTransactionId(base.GetPropertySafe("PGReferenceID"));
                        response.SetText(base.GetPropertySafe("TransactionStatusDescription"));
                        response.SetErrorText(base.GetPropertySafe("TransactionStatusDescription"));
                    }
                    catch (System.Exception)
                    {
                        //ignore
                    }
                }
            }
            return result;
        }
    }
}
