/*
 * Defines a marker attribute and two attribute types that carry raw bytes: DataTagAttribute holds
 * a byte array on fields, parameters, properties and similar targets, and ByteTagAttribute holds a
 * single byte on types and methods.
 */
using System;
namespace App.Markers {
	[MarkerAttribute]
	internal sealed class MarkerAttribute : Attribute {}
}

namespace Annotations {
	[App.Markers.MarkerAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple=false, Inherited=false)]
	internal sealed class DataTagAttribute : Attribute {
		public readonly byte[] Data;

		/// <summary>
		/// The one-byte overload wraps the value in a one-element array, so readers of Data handle
		/// a single shape.
		/// </summary>
		public DataTagAttribute(byte e) { this.Data = new byte[] { e }; }
		/// <summary>
		/// Stores the caller's array reference as is.
		/// </summary>
		public DataTagAttribute(byte[] e) { this.Data = e; }
	}

	[App.Markers.MarkerAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple=false, Inherited=false)]
	internal sealed class ByteTagAttribute : Attribute {
		public readonly byte Value;

		public ByteTagAttribute(byte e) { this.Value = e; }
	}
}
