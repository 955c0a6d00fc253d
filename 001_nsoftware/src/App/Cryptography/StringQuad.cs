/*
 * Keeps four strings, each in its own StringHolder, and gives each one a matching Get and Set
 * method. A quad can be filled through the constructor or set one value at a time, and Clone
 * copies the current values into a new quad.
 */
using System;

namespace App.Cryptography
{
    internal class StringQuad : System.ICloneable
    {
        /// <summary>
        /// Each holder is created when it is declared, so even the empty constructor leaves all
        /// four ready for Get and Set calls. The fields are never reassigned.
        /// </summary>
        private StringHolder _first = new StringHolder();
        private StringHolder _second = new StringHolder();
        private StringHolder _third = new StringHolder();
        private StringHolder _fourth = new StringHolder();

        public StringQuad()
        {
        }
        /// <summary>
        /// The arguments are stored in order: uid first, core second, s_uid third, inst fourth.
        /// </summary>
        public StringQuad(string uid, string core, string s_uid, string inst)
        {
            _first.SetValue(uid);
            _second.SetValue(core);
            _third.SetValue(s_uid);
            _fourth.SetValue(inst);
        }
        public string GetFirstValue()
        {
            return _first.GetValue();
        }
        public void SetFirstValue(string uid)
        {
            _first.SetValue(uid);
        }
        public string GetSecondValue()
        {
            return _second.GetValue();
        }
        public void SetSecondValue(string core)
        {
            _second.SetValue(core);
        }
        public string GetThirdValue()
        {
            return _third.GetValue();
        }
        public void SetThirdValue(string s_uid)
        {
            _third.SetValue(s_uid);
        }
        public string GetFourthValue()
        {
            return _fourth.GetValue();
        }
        public void SetFourthValue(string inst)
        {
            _fourth.SetValue(inst);
        }
        /// <summary>
        /// The clone gets its own StringHolder objects holding the same values, so a Set call
        /// on either one does not change the other.
        /// </summary>
        public object Clone()
        {
            // The values are passed in the same order the constructor stores them.
            return new StringQuad(GetFirstValue(), GetSecondValue(), GetThirdValue(), GetFourthValue());
        }
    }
}
