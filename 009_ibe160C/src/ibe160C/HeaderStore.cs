/*
 * Collects header-style name/value pairs in which one name can carry several values, matched
 * without regard to letter case. Every add and lookup lowercases the name. A hashtable maps each
 * lowercased name to its list of values, and a second list records each distinct name once, when v
 * first adds it. ToString renders every stored value as its own line.
 */
using System;

namespace ibe160C
{
    using System.Collections;

    internal sealed class HeaderStore
    {
        /// <summary>
        /// Keyed by lowercased name; each entry is the list of values added under that name, in the
        /// order v added them.
        /// </summary>
        private Hashtable headers = new Hashtable();
        private EngineArrayList names = new EngineArrayList();
        
        public HeaderStore()
        {
        }
        
        public void b()
        {
            headers.Clear();
            names.U(0);
        }
        
        public void v(String name, String value)
        {
            // Lowercasing here and in F means "Content-Type" and "content-type" land in one shared
            // list.
            name = name.ToLower();
            EngineArrayList values = this.F(name);
            if (values == null)
            {
                values = new EngineArrayList();
                this.headers[name] = values;
                this.names.Add(name);
            }
            values.Add(value);
        }
        
        public EngineArrayList U()
        {
            return this.names;
        }
        
        public EngineArrayList F(String name)
        {
            name = name.ToLower();
            return (EngineArrayList) headers[name];
        }
        
        public string G(String name)
        {
            EngineArrayList values = F(name);
            // Returns null both when the name was never added and when its list's j() is zero.
            if (!(values == null ? false : !(values.j() == 0)))
                return null;
            return (String) values.q(0);
        }
        
        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            for (IEnumerator keys = wx.A(headers); keys.MoveNext(); )
            {
                String name = (String) keys.Current;
                EngineArrayList values = F(name);
                for (int i = 0; i < values.j(); i++)
                {
                    // A name added twice yields two lines, each ending in CRLF.
                    builder.hg(name + ": " + (String) values.q(i) + "\r\n");
                }
            }
            return builder.H();
        }
    }
}
