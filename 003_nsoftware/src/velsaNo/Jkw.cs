/*
 * Serves as the base for components that work on an Office document loaded from a file name, a
 * caller stream or a byte array. s checks the sources, opens the document into gcf, and disposes
 * of whatever it created if opening fails. e closes the document and disposes of it. A stream made
 * from the byte array is owned and disposed of here, while the caller's stream gcj is left open.
 * Named settings starting with SignatureLine are read from the open document through JPd, and
 * TempPath is kept in gck.
 */
using System;
using System.IO;
using aN;
namespace velsaNo
{
    public class Jkw : za
    {
        /// <summary>
        /// Holds the open document, or null when none is open.
        /// </summary>
        protected SBOffice.TElOfficeDocument gcf;
        /// <summary>
        /// Holds the stream in use, which is either gcj or one created from gci.
        /// </summary>
        protected Stream gcg;
        protected string gch;
        protected byte[] gci;
        protected Stream gcj;
        protected string gck;
        /// <summary>
        /// Clears the file name, the caller stream and the temp path, but leaves the byte array gci
        /// unchanged.
        /// </summary>
        void ClearDocumentState()
        {
            if (this.gcf!=null)
            {
                object disposed=this.gcf;
                aT.j(ref disposed);
                this.gcf=(SBOffice.TElOfficeDocument)disposed;
            }
            this.gch="";
            gcj=null;
            gcg=null;
            gck="";
        }
        protected void s()
        {
            // Raises an error only when all three sources are empty.
            if (aT.a(this.gch)&&this.gcj==null&&(this.gci==null?0:this.gci.Length)==0) aT.Ed(1048578,"Neither input filename nor an input stream have been provided");
            // A file name together with a stream is rejected, but a file name together with bytes
            // is allowed, and the file name then wins.
            if (!aT.a(this.gch)&&!(this.gcj==null)) aT.Ed(1048578,"Either input filename or input stream should be specified, but not both");
            if (!aT.a(this.gch)&&!System.IO.File.Exists(gch)) aT.Ed(24117249,"The input file does not exist");
            gcf=new SBOffice.TElOfficeDocument();
            try
            {
                // The order of precedence is the file name, then the caller stream, then the byte
                // array.
                if (!aT.a(this.gch))
                gcf.Open(this.gch,true);
                else
                {
                    if (this.gcj==null)
                    this.gcg=zq.a(this.gci);
                    else
                    this.gcg=this.gcj;
                    this.gcf.Open(this.gcg,false,true);
                }
            }
            catch (Exception ex)
            {
                object disposed=this.gcf;
                aT.j(ref disposed);
                this.gcf=(SBOffice.TElOfficeDocument)disposed;
                // Only a stream this class created is disposed of; gcj belongs to the caller.
                if (!(this.gcg==null)&&this.gcg!=this.gcj)
                {
                    disposed=this.gcg;
                    aT.j(ref disposed);
                    this.gcg=(Stream)disposed;
                    this.gcg=null;
                }
                // The original error is passed to zq.Ep together with the load-failure message.
                zq.Ep(ex,"Failed to load the Office file");
            }
        }
        protected void e()
        {
            try
            {
                // Close sits inside try, so the document and an owned stream are still disposed of
                // if Close throws.
                this.gcf.Close();
            }
            finally
            {
                object disposed=this.gcf;
                aT.j(ref disposed);
                this.gcf=(SBOffice.TElOfficeDocument)disposed;
                if (!(this.gcg==null)&&this.gcg!=this.gcj)
                {
                    disposed=this.gcg;
                    aT.j(ref disposed);
                    this.gcg=(Stream)disposed;
                    this.gcg=null;
                }
            }
        }
        public string P()
        {
            return this.gch;
        }
        public void a(string d)
        {
            this.gch=d;
        }
        public Stream a()
        {
            return this.gcj;
        }
        public void q(Stream d)
        {
            this.gcj=d;
        }
        public byte[] U()
        {
            return this.gci;
        }
        public void R(byte[] d)
        {
            this.gci=aT.qd(d);
        }
        public int j()
        {
            return JPd.c(this.gcf);
        }
        public string M()
        {
            return JPd.b(this.gcf);
        }
        protected override string EQ(string d)
        {
            // Every name that begins with SignatureLine goes to JPd.I with the open document, so
            // these names need s to have run first.
            if (SBStrUtils.__Global.StringStartsWith(d,"SignatureLine",true)) return JPd.I(gcf,d); else if (SBStrUtils.__Global.StringEquals(d,"TempPath",true)) return xT().xA(this.gck);
            else return base.EQ(d);
        }
        protected override void S(string d, string g)
        {
            // Only TempPath can be set here; SignatureLine names are read-only.
            if (SBStrUtils.__Global.StringEquals(d,"TempPath",true)) this.gck=xT().L(g);
            else base.S(d, g);
        }
        protected override void xN()
        {
            Jkw component=this;
            base.xN();
            component.ClearDocumentState();
        }
        public Jkw(object d,object g) : base(d,g)
        {
            Jkw component=this;
            this.gcf=null;
            component.ClearDocumentState();
            // Initialize runs in every constructor, after the document state has been cleared.
            SBOfficeSecurity.__Global.Initialize();
        }
        public override void xC()
        {
            object disposed=this.gcf;
            aT.j(ref disposed);
            this.gcf=(SBOffice.TElOfficeDocument)disposed;
            base.xC();
        }
        [ar("OfficeDocumentFormat")]
        public int J
        {
            get
            {
                Jkw component=this;
                return component.j();
            }
        }
        public override aN.sd xT()
        {
            return Jkw.Vd.gcl;
        }
        public class Vd : za.se
        {
            internal static readonly Jkw.Vd gcl=new Jkw.Vd();
            public Vd()
            {
            }
            public override Type xH()
            {
                return typeof(Jkw);
            }
            public override object p(object d,object g)
            {
                return new Jkw(d,g);
            }
            public override void xd()
            {
                base.xd();
            }
            public override void xS()
            {
                base.xS();
            }
        }
    }
}
