/*
 * Sends JSON or XML bodies over HTTP POST and PUT by first setting the content type on the
 * inherited RequestHolder and then calling the inherited HttpPost or HttpPut. A nested factory,
 * reachable through its single static Instance50 field, creates clients and reports the component
 * type. The factory's Open2 and Close2, like the static GoForward and GoBack, all end in Open2 or
 * Close2 on ClassDescriptor.Instance49 after a cast to TlsClientSettingsBase.ClientHelper.
 */
using System;

namespace Core
{
    public class RestRequestClient : HttpRequestClient
    {
        public RestRequestClient(Object owner, Object state) : base(owner, state) { }
        public override void DisposeManaged() { base.DisposeManaged(); }


        public class RestRequestClientFactory : HttpRequestClient.ClassDescriptor
        {
            /// <summary>
            /// Shared factory instance: GetConverter returns it, and GoForward and GoBack pass it
            /// on.
            /// </summary>
            public static readonly RestRequestClientFactory Instance50 = new RestRequestClientFactory();
            protected internal RestRequestClientFactory() { }
            public override Type GetComponentType() { return typeof(RestRequestClient); }
            /// <summary>
            /// Each call builds a new client, handing owner and state unchanged to the base
            /// constructor.
            /// </summary>
            public override Object CreateComponent(Object owner, Object state) { return new RestRequestClient(owner, state); }
            public override void Open2() { NavigateForward(this); }
            public override void Close2() { NavigateBack(this); }
        }
        public static void GoForward() { NavigateForward(RestRequestClientFactory.Instance50); }
        public override ComponentBase.ValueConverter GetConverter() { return RestRequestClientFactory.Instance50; }
        /// <summary>
        /// The cast throws InvalidCastException if Instance49 is not a
        /// TlsClientSettingsBase.ClientHelper.
        /// </summary>
        public static void NavigateForward(ComponentBase.ValueConverter converter)
        {			((TlsClientSettingsBase.ClientHelper)ClassDescriptor.Instance49).Open2();		}
        public static void GoBack() { NavigateBack(RestRequestClientFactory.Instance50); }
        public static void NavigateBack(ComponentBase.ValueConverter converter)
        {			((TlsClientSettingsBase.ClientHelper)ClassDescriptor.Instance49).Close2();		}
        public void PostJson(String url, string data)
        {
            RestRequestClient client = this;
            // RequestHolder.ContentType is set before each send, so a value from an earlier call
            // with another format cannot carry over.
            RequestHolder.ContentType = "application/json";
            client.HttpPost(url, data);
        }

        /// <summary>
        /// Same order as PostJson, but sends with PUT; the content type has to be assigned before
        /// HttpPut so that this request goes out labelled as JSON.
        /// </summary>
        public void PutJson(string url, string data)
        {
            RestRequestClient client = this;
            RequestHolder.ContentType = "application/json";
            client.HttpPut(url, data);
        }

        /// <summary>
        /// Writes application/xml to the same RequestHolder.ContentType that the JSON methods set,
        /// so the most recent call decides the label.
        /// </summary>
        public void PostXml(string url, string data)
        {
            RestRequestClient client = this;
            RequestHolder.ContentType = "application/xml";
            client.HttpPost(url, data);
        }

        public void PutXml(string url, string data)
        {
            RestRequestClient client = this;
            RequestHolder.ContentType = "application/xml";
            client.HttpPut(url, data);
        }
    }
}
