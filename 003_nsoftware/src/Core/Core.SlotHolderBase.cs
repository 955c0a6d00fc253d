/*
 * Keeps two optional certificate slots, Primary and Secondary, on top of the TLS client settings
 * base, and owns the entries stored in them. SetPrimary and SetSecondary dispose the previous
 * entry and store a fresh CertificateEntry copied from the argument. The constructor, ClearState
 * and DisposeManaged all empty both slots through ValueUtilities.DisposeAndNull. A nested
 * descriptor gives the converter that GetConverter hands out.
 */
namespace Core {
	using System;
	using System.Runtime.Remoting;
	
	public abstract class SlotHolderBase : TlsClientSettingsBase {
		
		/// <summary>
		/// Owned by this holder: the setter stores its own copy here, and every release path
		/// disposes it. Secondary follows the same rule.
		/// </summary>
		protected internal CertificateEntry Primary;
		

		protected internal CertificateEntry Secondary;
		
		/// <summary>
		/// A ref argument must match the parameter type exactly, so each typed field is moved
		/// through an Object local into DisposeAndNull and then read back.
		/// </summary>
		internal void ReleaseSlots()
		{
			{
				Object tempObject1 = (Object) this.Primary;
				ValueUtilities.DisposeAndNull(ref tempObject1);
				this.Primary = (CertificateEntry)tempObject1;
				this.Primary = (CertificateEntry) null;

				tempObject1 = (Object) this.Secondary;
				ValueUtilities.DisposeAndNull(ref tempObject1);
				this.Secondary = (CertificateEntry)tempObject1;
				this.Secondary = (CertificateEntry) null;
			}
		}
		

		/// <summary>
		/// The base state is cleared first, and then both slots are emptied.
		/// </summary>
		protected internal override void ClearState()
		{
			SlotHolderBase Self = this;

			base.ClearState();
			Self.ReleaseSlots();
		}

		public CertificateEntry GetPrimary()
		{
			CertificateEntry result = this.Primary;
			return result;
		}
		

		/// <summary>
		/// Same-reference assignment is a no-op, so assigning the held entry to itself never
		/// disposes it. Otherwise the old entry is disposed, and the finally still nulls the slot
		/// if disposing throws. A non-null value is then copied into a new entry, so the caller
		/// keeps ownership of its argument; passing null just empties the slot.
		/// </summary>
		public void SetPrimary(CertificateEntry value)
		{
			if ((object)value != (object)this.Primary) {
				if (this.Primary != null) {
					try {
						{
							Object tempObject2 = (Object) this.Primary;
							ValueUtilities.DisposeAndNull(ref tempObject2);
							this.Primary = (CertificateEntry)tempObject2;
						}
					}
					finally {
						this.Primary = (CertificateEntry) null;
					}
				}
				if (StreamUtils.IsNotNull(value)) {
					this.Primary = new CertificateEntry();
					this.Primary.CopyFrom((CloneableItem) value);
				}
			}
		}

		public CertificateEntry GetSecondary()
		{
			CertificateEntry result = this.Secondary;
			return result;
		}
		

		public void SetSecondary(CertificateEntry value)
		{
			if ((object)value != (object)this.Secondary) {
				if (this.Secondary != null) {
					try {
						{
							Object tempObject3 = (Object) this.Secondary;
							ValueUtilities.DisposeAndNull(ref tempObject3);
							this.Secondary = (CertificateEntry)tempObject3;
						}
					}
					finally {
						this.Secondary = (CertificateEntry) null;
					}
				}
				if (StreamUtils.IsNotNull(value)) {
					this.Secondary = new CertificateEntry();
					this.Secondary.CopyFrom((CloneableItem) value);
				}
			}
		}
		
		/// <summary>
		/// Releasing right after the base constructor leaves both slots empty.
		/// </summary>
		public SlotHolderBase(object first, object second) : base(first, second)
		{
			SlotHolderBase Self = this;

			Self.ReleaseSlots();
		}

		/// <summary>
		/// The slots are disposed before the base releases its own state.
		/// </summary>
		public override void DisposeManaged()
		{

			{
				Object tempObject4 = (Object) this.Primary;
				ValueUtilities.DisposeAndNull(ref tempObject4);
				this.Primary = (CertificateEntry)tempObject4;
				
				tempObject4 = (Object) this.Secondary;
				ValueUtilities.DisposeAndNull(ref tempObject4);
				this.Secondary = (CertificateEntry)tempObject4;
				base.DisposeManaged();
			}
		}
		

		/// <summary>
		/// The getter returns the stored entry itself rather than a copy, so edits made through it
		/// change what the holder keeps.
		/// </summary>
		public CertificateEntry PrimaryItem
		{
			get
			{
				SlotHolderBase Self = this;

				return Self.GetPrimary();
			}
			set
			{
				SlotHolderBase Self = this;

				Self.SetPrimary(value);
			}
		}


		public CertificateEntry SecondaryItem
		{
			get
			{
				SlotHolderBase Self = this;

				return Self.GetSecondary();
			}
			set
			{
				SlotHolderBase Self = this;

				Self.SetSecondary(value);
			}
		}
		
		public override ComponentBase.ValueConverter GetConverter()
		{
			return SlotHolderBase.SlotHolderDescriptor.Instance56;
		}
		
		/// <summary>
		/// Reports SlotHolderBase as its component type, but CreateComponent throws because the
		/// abstract holder cannot be created directly.
		/// </summary>
		public class SlotHolderDescriptor : TlsClientSettingsBase.ClientHelper {
			public static readonly SlotHolderDescriptor Instance56;
			protected internal SlotHolderDescriptor() {
			}
			
			static SlotHolderDescriptor()
			{
				Instance56 = new SlotHolderDescriptor();
			}
			
			public override System.Type GetComponentType()
			{
				return typeof(Core.SlotHolderBase);
			}
			
			public override System.Object CreateComponent(System.Object first, System.Object second)
			{
				throw new System.Exception("abstract method");
			}
		}
	}
}
