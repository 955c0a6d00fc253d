/*
 * Extends IDataHolder, so an implementer must also provide SetData and GetData alongside these
 * buffer and property hooks.
 */
namespace nsoftware.core {
	internal interface IBufferDataHolder : IDataHolder {

		void ReadValue( nsoftware.core.j2cs.ipw50v val);
		void WriteValue( nsoftware.core.j2cs.ipw50v val);
		void AppendValue( nsoftware.core.j2cs.ipw50v val);
		void ReportProperty(int prop);
		void UpdateProperty(int prop);
		void QueryProperty(int prop);
		/// <summary>
		/// GetCount returns an int count, and SetEnabled is a plain on/off switch.
		/// </summary>
		void SetEnabled(bool val);
		int GetCount();
	}
}
