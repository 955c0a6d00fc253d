/*
 * Typed list classes built on ElementList, one per kind of item. Each list supplies two factories:
 * CreateList returns an empty list of its own class, and CreateItem returns a new item of its
 * element type. Each class except PgpUserList adds a typed getter and a read-only indexer that
 * cast what GetItem returns. Those classes also override Assign to accept only a list of their own
 * class before passing the copy to the base. The IndexerName attributes give each indexer its own
 * property name for other .NET languages.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace App.Items
{
	/// <summary>
	/// Has no typed getter, indexer or Assign override, so its items are reached only through the
	/// base members. CreateItem makes UserIdEntry items.
	/// </summary>
	public class PgpUserList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new PgpUserList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new UserIdEntry();
		}

		public PgpUserList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}
	}

	/// <summary>
	/// Serves as the pattern the following lists repeat with their own item types.
	/// </summary>
	public class EndpointList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new EndpointList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new EndpointEntry();
		}

		/// <summary>
		/// A plain cast: if the item stored at that position is not an EndpointEntry,
		/// InvalidCastException is thrown. Range checks are left to GetItem.
		/// </summary>
		public EndpointEntry GetEndpointAt(int a)
		{
			return (EndpointEntry)GetItem(a);
		}

		public EndpointList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		/// <summary>
		/// Rejects any other list class before the base copy runs. For example, an AssertionList is
		/// not accepted here.
		/// </summary>
		public override void Assign(ElementList a)
		{
			if (!(a is EndpointList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		/// <summary>
		/// Read-only indexer that other .NET languages see as the property Endpoints.
		/// </summary>
		[IndexerName("Endpoints")]
		public EndpointEntry this[int a]
		{
			get
			{
				return GetEndpointAt(a);
			}
		}
	}

	/// <summary>
	/// Holds AssertionItem entries, with the same factory, cast and Assign rules as EndpointList.
	/// </summary>
	public class AssertionList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new AssertionList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new AssertionItem();
		}

		public AssertionItem GetAssertionAt(int a)
		{
			return (AssertionItem)GetItem(a);
		}

		public AssertionList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is AssertionList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Assertions")]
		public AssertionItem this[int a]
		{
			get
			{
				return GetAssertionAt(a);
			}
		}
	}

	/// <summary>
	/// Holds AttributeItem entries, which its indexer exposes under the name Attributes.
	/// </summary>
	public class AttributeList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new AttributeList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new AttributeItem();
		}

		public AttributeItem GetAttributeAt(int a)
		{
			return (AttributeItem)GetItem(a);
		}

		public AttributeList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is AttributeList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Attributes")]
		public AttributeItem this[int a]
		{
			get
			{
				return GetAttributeAt(a);
			}
		}
	}

	/// <summary>
	/// Holds ResponseItem entries. Its Assign accepts only another ResponseList.
	/// </summary>
	public class ResponseList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new ResponseList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new ResponseItem();
		}

		public ResponseItem GetResponseAt(int a)
		{
			return (ResponseItem)GetItem(a);
		}

		public ResponseList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is ResponseList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Responses")]
		public ResponseItem this[int a]
		{
			get
			{
				return GetResponseAt(a);
			}
		}
	}

	/// <summary>
	/// Holds SubjectItem entries, following the same pattern.
	/// </summary>
	public class SubjectList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new SubjectList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new SubjectItem();
		}

		public SubjectItem GetSubjectAt(int a)
		{
			return (SubjectItem)GetItem(a);
		}

		public SubjectList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is SubjectList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Subjects")]
		public SubjectItem this[int a]
		{
			get
			{
				return GetSubjectAt(a);
			}
		}
	}

	/// <summary>
	/// Holds ArtifactItem entries, following the same pattern.
	/// </summary>
	public class ArtifactList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new ArtifactList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new ArtifactItem();
		}

		public ArtifactItem GetArtifactAt(int a)
		{
			return (ArtifactItem)GetItem(a);
		}

		public ArtifactList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is ArtifactList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Artifacts")]
		public ArtifactItem this[int a]
		{
			get
			{
				return GetArtifactAt(a);
			}
		}
	}

	/// <summary>
	/// Holds StatementItem entries, following the same pattern.
	/// </summary>
	public class StatementList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new StatementList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new StatementItem();
		}

		public StatementItem GetStatementAt(int a)
		{
			return (StatementItem)GetItem(a);
		}

		public StatementList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is StatementList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Statements")]
		public StatementItem this[int a]
		{
			get
			{
				return GetStatementAt(a);
			}
		}
	}

	/// <summary>
	/// Holds RequestItem entries, following the same pattern.
	/// </summary>
	public class RequestList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new RequestList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new RequestItem();
		}

		public RequestItem GetRequestAt(int a)
		{
			return (RequestItem)GetItem(a);
		}

		public RequestList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is RequestList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Requests")]
		public RequestItem this[int a]
		{
			get
			{
				return GetRequestAt(a);
			}
		}
	}

	/// <summary>
	/// Holds NameIdItem entries, exposed under the indexer name NameIds.
	/// </summary>
	public class NameIdList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new NameIdList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new NameIdItem();
		}

		public NameIdItem GetNameIdAt(int a)
		{
			return (NameIdItem)GetItem(a);
		}

		public NameIdList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is NameIdList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("NameIds")]
		public NameIdItem this[int a]
		{
			get
			{
				return GetNameIdAt(a);
			}
		}
	}

	/// <summary>
	/// Holds ProviderItem entries, following the same pattern.
	/// </summary>
	public class ProviderList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new ProviderList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new ProviderItem();
		}

		public ProviderItem GetProviderAt(int a)
		{
			return (ProviderItem)GetItem(a);
		}

		public ProviderList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is ProviderList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Providers")]
		public ProviderItem this[int a]
		{
			get
			{
				return GetProviderAt(a);
			}
		}
	}

	/// <summary>
	/// Holds KeyItem entries, following the same pattern.
	/// </summary>
	public class KeyList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new KeyList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new KeyItem();
		}

		public KeyItem GetKeyAt(int a)
		{
			return (KeyItem)GetItem(a);
		}

		public KeyList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is KeyList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Keys")]
		public KeyItem this[int a]
		{
			get
			{
				return GetKeyAt(a);
			}
		}
	}

	public class RecipientList : ElementList, IList
	{
		public override ElementList CreateList()
		{
			return new RecipientList();
		}

		/// <summary>
		/// This list creates and casts to StatusResponseData, so its getter and indexer return that
		/// type.
		/// </summary>
		public override CryptoKeyBase CreateItem()
		{
			return new StatusResponseData();
		}

		public StatusResponseData GetRecipientAt(int a)
		{
			return (StatusResponseData)GetItem(a);
		}

		public RecipientList()
		{
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public override void Assign(ElementList a)
		{
			if (!(a is RecipientList))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			base.Assign(a);
		}

		[IndexerName("Recipients")]
		public StatusResponseData this[int a]
		{
			get
			{
				return GetRecipientAt(a);
			}
		}
	}
}
