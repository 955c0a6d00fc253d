/*
 * Runs ReleaseAll, ConfigureGateway and RebuildPairs in that order, then returns the base
 * SetGatewayId result for small values or zero otherwise.
 */
using System;
using System.Security;

namespace PaymentGateway
{
	internal partial class GatewayConfigurator : GatewayTransaction2
	{
		protected internal TextBuffer Options = new TextBuffer();
		protected internal StringList Inputs = new StringList();
		protected internal StringList Outputs = new StringList();
		protected internal StringList Pending = new StringList();
		protected internal StringList Errors = new StringList();
		protected internal StringList Retries = new StringList();
		protected internal StringList Buffer = new StringList();
		protected internal StringList Cache = new StringList();
		protected internal StringList Keys = new StringList();
		protected internal StringList Results = new StringList();
		protected internal StringList Pointers = new StringList();

		public GatewayConfigurator(Object _param1, Object _param2) : base(_param1, _param2)
		{
			try
			{
				// A GatewayException from ReleaseAll is caught and discarded, so construction
				// still completes.
				ReleaseAll();
			}
			catch (GatewayException _ex)
			{
			}
		}

		protected internal int SetAmountFormat(int j)
		{
			// Runs ResolveValue with the flag fixed to false.
			return ResolveValue(j, false);
		}

		protected internal int ResolveValue(int j, bool flag)
		{
			ReleaseAll();
			ConfigureGateway(j, flag);
			RebuildPairs();
			// With j = 116 this returns SetGatewayId(116); with j = 117 or more it returns 0,
			// after the same three calls.
			if (j < 117)
				return base.SetGatewayId(j);
			return 0;
		}
	}
}
