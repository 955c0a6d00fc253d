/*
 * Scans HTML for form input fields and converts payment card data to and from a small XML form.
 * HtmlFormScanner reacts to start tags, end tags and text from its reader base. It records each
 * input tag's name and value, and gathers page text outside script blocks. EpCardRecord keeps
 * expiry month and year at -1 when they are unset. ToXml writes the same element paths that
 * LoadFromXml reads back.
 */
namespace PaymentGateway
{
	using System;
	
	internal sealed class HtmlFormScanner : XmlResponseReader
	{
		/// <summary>
		/// Starts as true in the constructor. It is cleared while inside a script block.
		/// </summary>
		private bool collectText;

		private TextBuffer textBuffer = new TextBuffer();

		private StringList names = new StringList();

		private StringList values = new StringList();
		
		internal HtmlFormScanner(object owner) : base(null, owner)
		{
			this.collectText = true;
		}
		
		/// <summary>
		/// Leaves text collection off until a closing script tag turns it back on, unlike a newly
		/// built scanner. Any GatewayException from base.T is swallowed, so Reset does not throw
		/// it.
		/// </summary>
		public override void Reset()
		{
			this.names.C();
			this.values.C();
			this.textBuffer.a();
			this.collectText = false;
			try
			{
				base.T();
			}
			catch (GatewayException)
			{
			}
		}
		
		internal string GetName(int index)
		{
			return this.names.G(index);
		}
		
		internal string GetValue(int index)
		{
			return this.values.G(index);
		}
		
		internal int GetNameCount()
		{
			return this.names.L();
		}
		
		internal string GetText()
		{
			return this.textBuffer.K();
		}
		
		/// <summary>
		/// Each chunk is followed by one space, so the chunks "Pay" and "Now" are kept as "Pay Now
		/// ".
		/// </summary>
		public override void AppendText(string text)
		{
			if (this.collectText)
			{
				this.textBuffer.h(text);
				this.textBuffer.h(" ");
			}
		}
		
		public override void HandleStartTag(string namespaceUri, string tagName, string qualifiedName, bool selfClosing)
		{
			int nameIndex;
			int valueIndex;
			if (ByteTransform.@as(tagName, "script"))
			{
				this.collectText = false;
			}
			else if (ByteTransform.@as(tagName, "input"))
			{
				// Only the exact lowercase and then uppercase attribute keys are tried, so a key
				// such as "Name" is not found.
				nameIndex = this.F().IndexOf((object)"name");
				valueIndex = this.F().IndexOf((object)"value");
				if (nameIndex == -1)
				{
					nameIndex = this.F().IndexOf((object)"NAME");
				}
				if (valueIndex == -1)
				{
					valueIndex = this.F().IndexOf((object)"VALUE");
				}
				// A name is added only when the tag has one, but a value is always added.
				// GetName(i) and GetValue(i) therefore match the same input only while every input
				// tag carried a name.
				if (nameIndex != -1)
				{
					this.names.o(((HtmlAttribute)this.F().B(nameIndex)).C());
				}
				if (valueIndex == -1)
				{
					this.values.o("");
				}
				else
				{
					this.values.o(((HtmlAttribute)this.F().B(valueIndex)).C());
				}
			}
		}
		
		public override void HandleEndTag(string namespaceUri, string tagName, string qualifiedName, bool selfClosing)
		{
			if (ByteTransform.@as(tagName, "script"))
			{
				this.collectText = true;
			}
		}
	}
	
	internal sealed class EpCardRecord : CardData
	{
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares this record's XmlBuilder
		/// instance.
		/// </summary>
		public object Clone()
		{
			return base.MemberwiseClone();
		}
		
		/// <summary>
		/// The -1 values mark expiry month and year as unset.
		/// </summary>
		public EpCardRecord() : this("", -1, -1, "")
		{
		}
		
		public EpCardRecord(string number, int expMonth, int expYear) : this(number, expMonth, expYear, "")
		{
		}

		internal TextBuffer XmlBuilder = new TextBuffer();
		
		public EpCardRecord(string number, int expMonth, int expYear, string cvvData) : base(number, expMonth, expYear)
		{
			this.v(cvvData);
			this.h(CardTypeResolver.J(number));
		}
		
		protected internal EpCardRecord(CardData source)
		{
			this.SetNumber(source.X());
			this.SetExpMonth(source.i());
			this.SetExpYear(source.R());
			this.v(source.W());
			this.R(source.u());
			this.B(source.S());
			this.q(source.d());
		}
		
		public int LoadFromXml(string xml)
		{
			int result = 0;
			// When N returns zero for the input, the record is cleared and nothing is parsed.
			if (this.N(xml) == 0)
			{
				return this.Clear();
			}
			else
			{
				XmlResponseReader reader = new XmlResponseReader(this, new object());
				IntParser parser = new IntParser();
				try
				{
					reader.cc(true);
					reader.h(xml);
					parser.ParseWith(reader, "/EPCard/Number", this.L);
					parser.ParseWith(reader, "/EPCard/CVVData", this.bph);
					this.R(parser.ReadInt(reader, "/EPCard/CVVPresence"));
					this.SetExpMonth(parser.ReadInt(reader, "/EPCard/ExpMonth"));
					this.SetExpYear(parser.ReadInt(reader, "/EPCard/ExpYear"));
					this.h(parser.ReadInt(reader, "/EPCard/CardType"));
				}
				catch (GatewayException)
				{
					// Any parse failure on the paths below is rethrown with code 592. A successful
					// load returns 0.
					throw new GatewayException(592, "Error parsing customer aggregate. Aggregate is empty or missing elements.");
				}
				return result;
			}
		}
		
		public int SetExpMonth(int month)
		{
			// The -1 sentinel is written straight to the field instead of being passed to X.
			if(month == -1)
				this.bpk = -1;
			else
				this.X(month);
			return 0;
		}
		
		public int SetExpYear(int year)
		{
			if(year == -1)
				this.bpl = -1;
			else
				this.i(year);
			return 0;
		}
		
		public int SetNumber(string number)
		{
			int result = 0;
			// A null number is treated as an empty string, so a receives "" in that case.
			if (number == null)
			{
				number = "";
			}
			if (number == null || this.N(number) == 0)
			{
				this.a("");
				return 0;
			}
			else
			{
				this.a(number);
				return result;
			}
		}
		
		/// <summary>
		/// The elements are written in this order: Number, CVVData, CVVPresence, ExpMonth, ExpYear,
		/// CardType. These match the paths LoadFromXml reads. The shared XmlBuilder is reused on
		/// each call.
		/// </summary>
		public string ToXml()
		{
			this.XmlBuilder.a();
			this.XmlBuilder.h("<EPCard>");
			this.AppendStringElement(this.XmlBuilder, "Number", this.X());
			this.AppendStringElement(this.XmlBuilder, "CVVData", this.W());
			this.AppendIntElement(this.XmlBuilder, "CVVPresence", base.u());
			this.AppendIntElement(this.XmlBuilder, "ExpMonth", this.i());
			this.AppendIntElement(this.XmlBuilder, "ExpYear", this.R());
			this.AppendIntElement(this.XmlBuilder, "CardType", this.m());
			this.XmlBuilder.h("</EPCard>");
			return this.XmlBuilder.K();
		}
		
		public int Clear()
		{
			int result = 0;
			base.tg(false);
			this.SetExpMonth(-1);
			this.SetExpYear(-1);
			this.h(0);
			this.q(4);
			return result;
		}
		
		private int AppendIntElement(TextBuffer builder, string name, int value)
		{
			int result = 0;
			builder.h("<");
			builder.h(name);
			builder.h(">");
			builder.y(value);
			builder.h("</");
			builder.h(name);
			builder.h(">");
			return result;
		}
		
		/// <summary>
		/// Wraps the value in an element with the given name. For example, the name Number gives
		/// &lt;Number&gt;…&lt;/Number&gt;.
		/// </summary>
		private int AppendStringElement(TextBuffer builder, string name, string value)
		{
			int result = 0;
			builder.h("<");
			builder.h(name);
			builder.h(">");
			builder.h(value);
			builder.h("</");
			builder.h(name);
			builder.h(">");
			return result;
		}
	}
}
