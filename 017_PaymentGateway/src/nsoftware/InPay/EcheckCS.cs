using System.Runtime.CompilerServices;
using PaymentGateway;

namespace nsoftware.InPay {
	public partial class Echeck : IPaymentComponent, IComponentSettings {

        /// <exclude/>
		public delegate void OnErrorHandler(object sender, EcheckErrorEventArgs e);
        /// <exclude/>
        public delegate void OnSSLServerAuthenticationHandler(object sender, EcheckSSLServerAuthenticationEventArgs e);
        /// <exclude/>
        public delegate void OnSSLStatusHandler(object sender, EcheckSSLStatusEventArgs e);

	}
}
