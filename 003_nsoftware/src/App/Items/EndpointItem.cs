/*
 * Holds the settings of one SAML metadata endpoint, either on its own or as a view over a native
 * endpoint. Once Init binds a native endpoint, binding, index, priority and location are read from
 * and written to that endpoint. Binding numbers are converted by BindingConverter on the way in
 * and out. Order and note always stay in local fields. While unbound, all six values live in local
 * fields.
 */
using System;

using SBXMLSAMLMetadata;

namespace App.Items
{
	public class EndpointItem : CryptoKeyBase
	{
		protected internal int binding;

		protected internal int index;

		protected internal int priority;

		protected internal string location;

		protected internal int order;

		protected internal string note;

		/// <summary>
		/// Null while unbound. Reset sets it back to null, so Reset also detaches the item from its
		/// endpoint.
		/// </summary>
		protected internal TElSAMLEndpoint FEntity;

		public override CryptoKeyBase Clone()
		{
			EndpointItem copy = new EndpointItem();
			copy.Assign(this);
			return copy;
		}

		public override void Assign(CryptoKeyBase a)
		{
			if (!(a is EndpointItem))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			EndpointItem source = a as EndpointItem;
			binding = source.binding;
			index = source.index;
			priority = source.priority;
			location = source.location;
			order = source.order;
			note = source.note;
			// The reference is copied, not the endpoint itself. A clone of a bound item therefore
			// reads and writes the same native endpoint as its source.
			FEntity = source.FEntity;
		}

		/// <summary>
		/// These are the defaults used while unbound. Once Init binds an endpoint, the four getters
		/// that read from it ignore them.
		/// </summary>
		public void Reset()
		{
			binding = 3;
			index = -1;
			location = "";
			priority = -1;
			order = 0;
			note = "";
			FEntity = null;
		}

		public void Init(TElSAMLEndpoint Entity)
		{
			// Binding does not copy the local values into the endpoint. Values set before Init are
			// hidden afterwards by the endpoint's own values.
			FEntity = Entity;
		}

		public int GetBinding()
		{
			if (FEntity != null)
			{
				return BindingConverter.FromNativeBinding(FEntity.Binding);
			}
			return binding;
		}

		public int GetPriority()
		{
			if (FEntity != null)
			{
				return FEntity.Priority;
			}
			return priority;
		}

		public int GetIndex()
		{
			if (FEntity != null)
			{
				return FEntity._Index;
			}
			return index;
		}

		public string GetLocation()
		{
			if (FEntity != null)
			{
				return FEntity.Location;
			}
			return location;
		}

		public int GetOrder()
		{
			return order;
		}

		public string GetNote()
		{
			return note;
		}

		public void SetBinding(int a)
		{
			if (FEntity != null)
			{
				FEntity.Binding = BindingConverter.ToNativeBinding(a);
			}
			else
			{
				binding = a;
			}
		}

		public void SetPriority(int a)
		{
			if (FEntity != null)
			{
				FEntity.Priority = a;
			}
			else
			{
				priority = a;
			}
		}

		public void SetIndex(int a)
		{
			if (FEntity != null)
			{
				FEntity._Index = a;
			}
			else
			{
				index = a;
			}
		}

		public void SetLocation(string a)
		{
			if (FEntity != null)
			{
				FEntity.Location = a;
			}
			else
			{
				location = a;
			}
		}

		public void SetOrder(int a)
		{
			order = a;
		}

		public void SetNote(string a)
		{
			note = a;
		}

		public EndpointItem()
		{
			Reset();
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public int Binding
		{
			get
			{
				return GetBinding();
			}
			set
			{
				SetBinding(value);
			}
		}

		public int Index
		{
			get
			{
				return GetIndex();
			}
			set
			{
				SetIndex(value);
			}
		}

		public int Priority
		{
			get
			{
				return GetPriority();
			}
			set
			{
				SetPriority(value);
			}
		}

		public string Location
		{
			get
			{
				return GetLocation();
			}
			set
			{
				SetLocation(value);
			}
		}

		public int Order
		{
			get
			{
				return GetOrder();
			}
			set
			{
				SetOrder(value);
			}
		}

		public string Note
		{
			get
			{
				return GetNote();
			}
			set
			{
				SetNote(value);
			}
		}
	}
}
