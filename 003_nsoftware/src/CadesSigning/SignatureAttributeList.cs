/*
 * A typed list of Signature2 items on KeyListBase. The overrides make the base create
 * SignatureAttributeList and Signature2 instances, and the accessors cast stored items back to
 * Signature2.
 */
using System;
using CadesSigning;

namespace CadesSigning
{
	[AttributeNames("SignatureAttributeList", "SignatureAttribute")]
	public class SignatureAttributeList : KeyListBase
	{
		public override KeyListBase CreateList() { var Result = new SignatureAttributeList(); return Result; }
		public override SettingsItem CreateAttribute() { var Result = new Signature2(); return Result; }
		/// <summary>
		/// The cast relies on every stored item being a Signature2, as CreateAttribute produces.
		/// </summary>
		public Signature2 GetAttribute(int Index) { SignatureAttributeList self = this; var Result = (Signature2)self._tXc(Index); return Result; }
		public SignatureAttributeList() { }
		public override void ReleaseList() { base.ReleaseList(); }
		[System.Runtime.CompilerServices.IndexerName("_7YB")]
		public Signature2 this[int Index] { get { SignatureAttributeList self = this; var Result = self.GetAttribute(Index); return Result; } }
	}
}
