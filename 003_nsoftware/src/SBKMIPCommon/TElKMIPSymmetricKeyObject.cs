using System;

using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBUtils;

namespace SBKMIPCommon {
	/// <summary>
	/// Represents a KMIP SymmetricKey Object
	/// </summary>
	public class TElKMIPSymmetricKeyObject : TElKMIPObject {
		protected internal TElKMIPKeyBlock FKeyBlock;

		protected internal void Clear () {
			FKeyBlock.Clear ();
		}

		/// <summary>
		/// Creates a new object instance
		/// </summary>
		public TElKMIPSymmetricKeyObject () : base () {
			FKeyBlock = new TElKMIPKeyBlock ();
		}

        /// <summary>
        /// Creates a new object instance
        /// </summary>
        /// <param name="KeyFormatType"></param>
        public TElKMIPSymmetricKeyObject (int KeyFormatType) : this () {
			FKeyBlock.KeyFormatType = KeyFormatType;
		}

		public override void Destroy () {
			object FreeAndNil_tmp;
			// FreeAndNil needs an object reference, so the field goes through a temporary and is
			// set back, ending as null.
			FreeAndNil_tmp = FKeyBlock;
			SBUtils.__Global.FreeAndNil (ref FreeAndNil_tmp);
			FKeyBlock = (TElKMIPKeyBlock) FreeAndNil_tmp;
			base.Destroy ();
		}

		public override bool IsSet () 
		{
			bool result; 
			result = FKeyBlock.IsSet ();
			return result;
		}

		/// <summary>
		/// Stores the data in a KMIP node
		/// </summary>
		/// <param name="ANode">KMIP Node</param>
		public override void SaveToNode (SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// An object without key data is never written.
			if (! IsSet ()) {
				throw new EElKMIPError ("Invalid Object");
			}
			ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY;
			ANode.TagType = 1;
			// The key block is written as the only new child of this node.
			FKeyBlock.SaveToNode (ANode[ANode.AddChildNode(null)]);
		}

		/// <summary>
		/// Loads the data from a KMIP node
		/// </summary>
		/// <param name="ANode">KMIP Node</param>
		public override void LoadFromNode (SBKMIPEncodingCommon.TElKMIPNode ANode) {
			TElKMIPSymmetricKeyObject Self;
			Self = this;
			// Only a node tagged as a symmetric key is accepted; any other tag throws before the
			// current key block is touched.
			if (SBBufferUtils.__Global.CompareContent (ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY)) {
				// Clearing first means a node without a key-block child leaves the object empty,
				// so the IsSet check below throws.
				Self.Clear ();
				int i;
				int stop;
				stop = ANode.ChildNodesCount - 1;
				i = 0;
				if (i <= stop) {
					stop ++;
					do {
						// Children with other tags are skipped. If several key-block children
						// occur, each loads in turn into the same block, so the last one read
						// takes effect.
						if (SBBufferUtils.__Global.CompareContent (ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK)) {
							FKeyBlock.LoadFromNode (ANode[i]);
						}
						i ++;
					}
					while (i != stop);
				}
				if (! IsSet ()) {
					throw new EElKMIPError ("Invalid Object");
				}
			}
			else {
				throw new EElKMIPError ("Wrong Tag Name");
			}
		}

		public override void Assign (TElKMIPObject Source) {
			if (! (Source is TElKMIPSymmetricKeyObject)) {
				throw new EElKMIPError ("Invalid type cast");
			}
			// Source's key block is copied into the existing block, so this object keeps its own
			// block instance.
			FKeyBlock.Assign ((Source as TElKMIPSymmetricKeyObject).KeyBlock);
		}

		/// <summary>
		/// KMIP Key Block
		/// </summary>
		public TElKMIPKeyBlock KeyBlock { 
			get {
				return FKeyBlock;
			}
		}
	}
}
