/*
 * Keeps eleven text values from a transaction reply, each in its own TextBuffer, and exposes them
 * through matching Get and Set methods. A getter returns K() of its buffer, and a setter passes
 * the string to P and hands back P's int result unchanged. No method reads or changes more than
 * one field, so values can be set in any order. Clone is shallow, so the copy shares its buffers
 * with the original.
 */
using System;

namespace PaymentGateway
{
	/// <summary>
	/// Holds the payment details a transaction reply reports. Every field is free text and no setter
	/// checks its format.
	/// </summary>
	internal sealed class BillingInfo : ICloneable
	{
		// private data
		private TextBuffer orderTime = new TextBuffer();
		private TextBuffer exchangeRate = new TextBuffer();
		private TextBuffer feeAmount = new TextBuffer();
		private TextBuffer grossAmount = new TextBuffer();
		private TextBuffer paymentType = new TextBuffer();
		private TextBuffer pendingReason = new TextBuffer();
		private TextBuffer settleAmount = new TextBuffer();
		private TextBuffer paymentStatus = new TextBuffer();
		private TextBuffer taxAmount = new TextBuffer();
		private TextBuffer transactionId = new TextBuffer();
		private TextBuffer transactionType = new TextBuffer();

		/// <summary>
		/// Nothing to do here: every buffer is created by its field initializer, so each new
		/// instance starts with eleven buffers of its own.
		/// </summary>
		public BillingInfo()
		{
		}

		public string GetOrderTime()
		{
			return orderTime.K();
		}

		public string GetExchangeRate()
		{
			return exchangeRate.K();
		}

		public string GetFeeAmount()
		{
			return feeAmount.K();
		}

		public string GetGrossAmount()
		{
			return grossAmount.K();
		}

		public string GetPaymentType()
		{
			return paymentType.K();
		}

		public string GetPendingReason()
		{
			return pendingReason.K();
		}

		public string GetSettleAmount()
		{
			return settleAmount.K();
		}

		public string GetPaymentStatus()
		{
			return paymentStatus.K();
		}

		public string GetTaxAmount()
		{
			return taxAmount.K();
		}

		public string GetTransactionId()
		{
			return transactionId.K();
		}

		public string GetTransactionType()
		{
			return transactionType.K();
		}

		/// <summary>
		/// The int returned by each setter is P's result; this class never inspects it, so callers
		/// that care must check it themselves.
		/// </summary>
		public int SetOrderTime(string inOrderTime)
		{
			return orderTime.P(inOrderTime);
		}

		public int SetExchangeRate(string inExchangeRate)
		{
			return exchangeRate.P(inExchangeRate);
		}

		public int SetFeeAmount(string inFeeAmount)
		{
			return feeAmount.P(inFeeAmount);
		}

		public int SetGrossAmount(string inGrossAmount)
		{
			return grossAmount.P(inGrossAmount);
		}

		public int SetPaymentType(string inPaymentType)
		{
			return paymentType.P(inPaymentType);
		}

		public int SetPendingReason(string inPendingReason)
		{
			return pendingReason.P(inPendingReason);
		}

		public int SetSettleAmount(string inSettleAmount)
		{
			return settleAmount.P(inSettleAmount);
		}

		public int SetPaymentStatus(string inPaymentStatus)
		{
			return paymentStatus.P(inPaymentStatus);
		}

		public int SetTaxAmount(string inTaxAmount)
		{
			return taxAmount.P(inTaxAmount);
		}

		public int SetTransactionId(string inTransactionId)
		{
			return transactionId.P(inTransactionId);
		}

		public int SetTransactionType(string inTransactionType)
		{
			return transactionType.P(inTransactionType);
		}

		/// <summary>
		/// MemberwiseClone copies field references, so whatever P changes in a buffer of the clone
		/// is seen by the original too.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
