/*
 * Runs HTTP requests on top of LP. Each request method follows one sequence: b(), point
 * cth.OutputStream at an output stream, call the matching cth method (or CustomRequest when ctp is
 * non-empty), read the output into ctn, then in finally call L(), Close(true), clear OutputStream
 * and pass temporary streams to ga.L. ctn holds the last response output, read back by h() as text
 * and d() as bytes. cto is the buffer x serves when cth asks for dynamic data, and ctq decides
 * whether GetFile and GetStream also copy their output into ctn.
 */
namespace sbx200d
{
	using System;
	
	[CK("HTTPClient", 769, "")]
	public partial class Li : LP
	{
		/// <summary>
		/// Shared by the Get, GetFile and GetStream entry points, which differ only in the output
		/// stream they pass and in copyToBuffer. The caller owns output; this method only attaches
		/// it to cth and detaches it again.
		/// </summary>
		protected void L(string address, System.IO.Stream output, bool copyToBuffer)
		{
			Li _ = this;
			_.b();
			try
			{
				cth.OutputStream = output;
				try
				{
					// A null or empty ctp selects the plain method. Otherwise ctp goes to
					// CustomRequest, and every request method below uses the same rule.
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Get(address);
					else
						cth.CustomRequest(address, ctp);
					if (copyToBuffer)
						ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					// Any exception from the request or the copy is passed to Cj.s with a message
					// naming the operation.
					Cj.s(E, "GET request failed");
				}
				
			}
			finally
			{
				((LP)_).L();
				// Closing before clearing OutputStream, as every method here does, leaves cth with
				// no reference to output once the call returns.
				cth.Close(true);
				cth.OutputStream = null;
			}
			
		}
		
		/// <summary>
		/// Answers cth's request for upload data: the event fires first, and whatever cto holds
		/// afterwards is copied into data. Without D, zero bytes are reported.
		/// </summary>
		protected void x(object NotUsed, byte[] data, int maxSize, ref int readBytesCount)
		{
			if (D != null)
			{
				(D as Ld).FireDynamicDataNeeded(maxSize);
				readBytesCount = (cto != null) ? cto.Length : 0;
				if (readBytesCount > 0)
				{
					// The copy always starts at index 0 of cto and is capped by maxSize; for
					// example, a 10-byte cto with maxSize 4 reports 4 and copies bytes 0-3.
					readBytesCount = (int)(SBUtils.__Global.Min((long)(maxSize), (long)(readBytesCount)));
					ga.r(cto, 0, data, 0, readBytesCount);
				}
				
			}
			else
				readBytesCount = 0;
		}
		
		/// <summary>
		/// Replaces LP.CC without calling it, so only an Ld owner is stored in D.
		/// </summary>
		protected override void CC(object c, object ACreator)
		{
			if (c is Ld)
				D = (Ld)(c);
		}
		
		/// <summary>
		/// Calls the base first so the LP handlers are attached, then adds the dynamic data
		/// handler.
		/// </summary>
		protected override void SJ()
		{
			base.SJ();
			cth.OnDynamicDataNeeded += new SBHTTPSClient.TSBHTTPDynamicDataNeededEvent(this.x);
		}
		
		/// <summary>
		/// A multipart response is always decoded as UTF-8. Otherwise the Content-Type header is
		/// searched for "charset". When it is found, the text from there must split at '=' into
		/// exactly two parts for the second to name the code page; any other shape falls back to
		/// "utf-8".
		/// </summary>
		public string h()
		{
			if (cth.IsResponseMultipart)
				return SBStrUtils.__Global.UTF8ToStr(ctn);
			else
			{
				string s = cth.GetHeaderByName(cth.ResponseHeaders, "Content-Type");
				int p = ga.Z(s, "charset");
				// A result from ga.Z below ga.m() is treated as "charset" not found, and ctn is
				// decoded as UTF-8.
				if (!(p < ga.m()))
				{
					s = ga.DT(s, p);
					string[] parts = ga.d(s, '=', true);
					string codePageName;
					if (parts != null && parts.Length == 2)
						codePageName = parts[1];
					else
						codePageName = "utf-8";
					return SBStrUtils.__Global.DecodeString(ctn, codePageName);
				}
				else
					return SBStrUtils.__Global.UTF8ToStr(ctn);
				
			}
			
		}
		
		public byte[] d()
		{
			return SBUtils.__Global.CloneArray(ctn);
		}
		
		public byte[] L()
		{
			return SBUtils.__Global.CloneArray(cto);
		}
		
		public void g(byte[] newValue)
		{
			cto = ga.OQ(newValue);
		}
		
		public string X()
		{
			return ctp;
		}
		
		public void E(string newValue)
		{
			ctp = newValue;
		}
		
		public bool w()
		{
			return ctq;
		}
		
		public void L(bool newValue)
		{
			ctq = newValue;
		}
		
		/// <summary>
		/// Exposes CacheStreamOutput by name, converting through Sl().CH. G does the reverse
		/// through Sl().c, which also receives the current value. Other names go to the base.
		/// </summary>
		protected override string Cv(string PropName)
		{
			Li _ = this;
			if (SBStrUtils.__Global.StringEquals(PropName, "CacheStreamOutput", true))
				return ((gq)this).Sl().CH(_.CacheStreamOutput);
			else
				return base.Cv(PropName);
		}
		
		protected override void G(string PropName, string Value)
		{
			Li _ = this;
			if (SBStrUtils.__Global.StringEquals(PropName, "CacheStreamOutput", true))
				_.CacheStreamOutput = ((gq)this).Sl().c(Value, _.CacheStreamOutput);
			else
				base.G(PropName, Value);
		}
		
		/// <summary>
		/// ctq starts true, so by default GetFile and GetStream also keep their output in ctn.
		/// </summary>
		public Li(object AOwner, object ACreator) : base(AOwner, ACreator)
		{
			cto = ga.I();
			ctn = ga.I();
			ctp = "";
			ctq = true;
		}
		
		public override void SU()
		{
			base.SU();
		}
		
		[CM("Get")]
		public void s(string address)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				_.L(address, output, true);
			}
			finally
			{
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("GetBytes")]
		public byte[] n(string address)
		{
			Li _ = this;
			_.s(address);
			return SBUtils.__Global.CloneArray(ctn);
		}
		
		[CM("GetFile")]
		public void a(string address, string filename)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			if (ga.f(filename))
				ga.I(1048577, "The filename is not set");
			
			object TObj;
			System.IO.Stream output = Cj.L(filename);
			try
			{
				_.L(address, output, _.ctq);
			}
			finally
			{
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("GetStream")]
		public void t(string address, System.IO.Stream stream)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			object TObj;
			System.IO.Stream output;
			if (stream != null)
				output = stream;
			else
				output = new System.IO.MemoryStream();
			try
			{
				_.L(address, output, _.ctq);
			}
			finally
			{
				// Only the stream created here is passed to ga.L; a caller's stream is left for
				// the caller.
				if (stream == null)
				{
					TObj = output;
					ga.L(ref TObj);
					output = (System.IO.Stream)(TObj);
				}
				
			}
			
		}
		
		[CM("Put")]
		public void n(string address, string value)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Put(address, value);
					else
						cth.CustomRequest(address, ctp, value);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to put data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PutBytes")]
		public void j(string address, byte[] value)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Put(address, value);
					else
						cth.CustomRequest(address, ctp, value);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to put data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PutFile")]
		public void r(string address, string filename)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			if (ga.f(filename))
				ga.I(1048577, "The filename is not set");
			
			_.b();
			object TObj;
			// The input stream from Cj.b is opened before the try. In the finally it is released
			// after Close(true), ahead of the output stream.
			System.IO.Stream input_inst = Cj.b(filename);
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Put(address, input_inst, false);
					else
						cth.CustomRequest(address, ctp, input_inst, false);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to put data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				TObj = input_inst;
				ga.L(ref TObj);
				input_inst = (System.IO.Stream)(TObj);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PutStream")]
		public void m(string address, System.IO.Stream value)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			// A null stream is passed to ga.I before b() runs, so no per-request state is reset
			// for a rejected call.
			if (value == null)
				ga.I(1048577, "No input stream provided");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Put(address, value, false);
					else
						cth.CustomRequest(address, ctp, value, false);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to put data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("Post")]
		public void X(string address, string value)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Post(address, value);
					else
						cth.CustomRequest(address, ctp, value);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to post data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PostBytes")]
		public void k(string address, byte[] value)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Post(address, value);
					else
						cth.CustomRequest(address, ctp, value);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to post data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PostFile")]
		public void o(string address, string filename)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			if (ga.f(filename))
				ga.I(1048577, "The filename is not set");
			
			_.b();
			object TObj;
			System.IO.Stream input_inst = Cj.b(filename);
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Post(address, input_inst, false);
					else
						cth.CustomRequest(address, ctp, input_inst, false);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to post data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				TObj = input_inst;
				ga.L(ref TObj);
				input_inst = (System.IO.Stream)(TObj);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PostStream")]
		public void b(string address, System.IO.Stream value)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			if (value == null)
				ga.I(1048577, "No input stream provided");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Post(address, value, false);
					else
						cth.CustomRequest(address, ctp, value, false);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to post data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("Head")]
		public void V(string address)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Head(address);
					else
						cth.CustomRequest(address, ctp);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to request data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("Trace")]
		public void o(string address)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Trace(address);
					else
						cth.CustomRequest(address, ctp);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to request data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("Delete")]
		public void m(string address)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Delete(address);
					else
						cth.CustomRequest(address, ctp);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to request data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("Options")]
		public void P(string address)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			System.IO.Stream output = new System.IO.MemoryStream();
			try
			{
				cth.OutputStream = output;
				try
				{
					int TStrHelper_Length = (ctp != null) ? ctp.Length : 0;
					if (TStrHelper_Length == 0)
						cth.Options(address);
					else
						cth.CustomRequest(address, ctp);
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to request data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		[CM("PostWebForm")]
		public void H(string address, string variables, string contentType, string filename, string formDataName)
		{
			Li _ = this;
			if (ga.f(address))
				ga.I(1048577, "The URL is empty");
			
			_.b();
			object TObj;
			SBStringList.TElStringList varsLst = new SBStringList.TElStringList();
			System.IO.Stream output = new System.IO.MemoryStream();
			System.IO.Stream file;
			try
			{
				cth.OutputStream = output;
				varsLst.Text = variables;
				try
				{
					if (SBStrUtils.__Global.StringIsEmpty(filename))
						cth.PostWebForm(address, varsLst, contentType, "", null, formDataName, false);
					else
					{
						file = Cj.b(filename);
						try
						{
							cth.PostWebForm(address, varsLst, contentType, SBStrUtils.__Global.SBExtractFileName(filename), file, formDataName, false);
						}
						finally
						{
							TObj = file;
							ga.L(ref TObj);
							file = (System.IO.Stream)(TObj);
						}
						
					}
					
					ctn = SBStreams.__Global.StreamReadAll(output);
				}
				catch (Exception E)
				{
					Cj.s(E, "Failed to post data");
				}
				
			}
			finally
			{
				((LP)_).L();
				cth.Close(true);
				// varsLst is passed to ga.L in the outer finally, so it is handled on both the
				// success and the failure path.
				TObj = varsLst;
				ga.L(ref TObj);
				varsLst = (SBStringList.TElStringList)(TObj);
				cth.OutputStream = null;
				TObj = output;
				ga.L(ref TObj);
				output = (System.IO.Stream)(TObj);
			}
			
		}
		
		/// <summary>
		/// Property form of w() and L(bool), backed by ctq.
		/// </summary>
		[gN]
		protected bool CacheStreamOutput
		{
			get
			{
				Li _ = this;
				return _.w();
			}
			
			set
			{
				Li _ = this;
				_.L(value);
			}
			
		}
		
		/// <summary>
		/// Returns the VI singleton, whose SW and O report and create Li.
		/// </summary>
		public override Zx.VO Sl()
		{
			return Li.VI.d;
		}
		
		public partial class VI : LP.VV
		{
			static VI()
			{
				d = new Li.VI();
			}
			
			public VI() : base()
			{
			}
			
			public override Type SW()
			{
				return typeof(Li);
			}
			
			public override Object O(Object AOwner, Object ACreator)
			{
				return new Li(AOwner, ACreator);
			}
		}
	}
}
