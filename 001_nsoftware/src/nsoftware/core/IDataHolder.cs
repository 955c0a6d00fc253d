/*
 * Declares a holder for one untyped value. Readers of GetData must cast it, and value types pass
 * through boxed.
 */
namespace nsoftware.core {
	internal interface IDataHolder {

		void SetData(object data);
		object GetData();
	}
}
