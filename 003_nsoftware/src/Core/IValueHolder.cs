/*
 * Declares getter and setter pairs for four ints, three strings, one bool and one byte array. Each
 * slot is reached through its own numbered method rather than an index, and nothing here links the
 * slots to a meaning.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IValueHolder {
		int GetIntValue1();
		void SetIntValue1(int value);
		int GetIntValue2();
		void SetIntValue2(int value);
		int GetIntValue3();
		void SetIntValue3(int value);
		int GetIntValue4();
		void SetIntValue4(int value);
		string GetStringValue1();
		void SetStringValue1(string value);
		string GetStringValue2();
		void SetStringValue2(string value);
		string GetStringValue3();
		void SetStringValue3(string value);
		bool GetBoolValue1();
		void SetBoolValue1(bool value);
		byte[] GetBytesValue1();
		void SetBytesValue1(byte[] value);
	}
}
