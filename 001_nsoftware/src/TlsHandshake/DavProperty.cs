using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Common;

namespace TlsHandshake
{
#pragma warning disable 1591
	/// <summary>
	/// Describes a WebDAV property.
	/// </summary>	
    internal class DavProperty : CancellableBase
	{
		/// <summary>
		/// Namespace given to properties created without one.
		/// </summary>
		private const string DefaultNamespace = "DAV:";

		/// <summary>
		/// A property is named by namespace plus local name. Setters replace fields one by one
		/// without checks, so null is accepted.
		/// </summary>
		private string localName;
		private int order;
		private string category;
		private string reference;
		private string namespaceUri;
		private string description;

		/// <summary>
		/// Creates a new property.
		/// </summary>
        public DavProperty() : this(DefaultNamespace, "", 0, "", "", ""){}

		/// <summary>
		/// Creates a new property with the given local name.
		/// </summary>
        public DavProperty(string name) : this(DefaultNamespace, name, 0, "", "", ""){}

		/// <summary>
		/// Creates a new property with the given namespace and local name.
		/// </summary>
        public DavProperty(string ns, string name) : this(ns, name, 0, "", "", ""){}

		/// <summary>
		/// Creates a new property.
		/// </summary>
        public DavProperty(string ns, string name, int propertyOrder, string propertyCategory, string propertyReference, string propertyDescription)
		{
			// The shorter constructors pass order 0 and empty category, reference and description.
			namespaceUri = ns;
			localName = name;
			order = propertyOrder;
			category = propertyCategory;	
			reference = propertyReference;
			description = propertyDescription;
		}

		/// <summary>
		/// Gets the description.
		/// </summary>	
        public string GetDescription()
		{
			return description;
		}

		/// <summary>
		/// Gets the local name.
		/// </summary>	
        public string GetLocalName()
		{
			return localName;
		}

		/// <summary>
		/// Gets the XML namespace. This defaults to "DAV:".
		/// </summary>	
        public string GetNamespaceUri()
		{
			return namespaceUri;
		}

		/// <summary>
		/// Gets the order.
		/// </summary>	
        public int GetOrder()
		{
			return order;
		}

		/// <summary>
		/// Gets the category.
		/// </summary>	
        public string GetCategory()
		{
			return category;
		}

		/// <summary>
		/// Gets the reference.
		/// </summary>	
        public string GetReference()
		{
			return reference;
		}

		/// <summary>
		/// Sets the description.
		/// </summary>	
        public void SetDescription(string propertyDescription)
		{
			description = propertyDescription;
		}

		/// <summary>
		/// Sets the local name.
		/// </summary>	
        public void SetLocalName(string name)
		{
			localName = name;
		}

		/// <summary>
		/// Sets the XML namespace.
		/// </summary>	
        public void SetNamespaceUri(string ns)
		{
			namespaceUri = ns;
		}

		/// <summary>
		/// Sets the order.
		/// </summary>	
        public void SetOrder(int propertyOrder)
		{
			order = propertyOrder;
		}

		/// <summary>
		/// Sets the category.
		/// </summary>	
        public void SetCategory(string propertyCategory)
		{
            category = propertyCategory;
		}

		/// <summary>
		/// Sets the reference.
		/// </summary>	
        public void SetReference(string propertyReference)
		{
            reference = propertyReference;			
		}

		/// <summary>
		/// Used to clone the current property.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Shallow copy; fields are strings and an int and setters replace them, so changing
			// the copy leaves the original as it was.
			return this.MemberwiseClone();
		}
	}
#pragma warning restore 1591
}
