/*
 * Holds a request's body bytes, header lines, method code and URL behind read-only properties. The
 * protected internal fields are filled by code in this assembly or by subclasses, and Clear resets
 * all four.
 */
namespace SBOAuth2
{
    public class TElOAuth2Request : SBBaseClasses.TSBDisposableBase
    {
        protected internal byte[] FBody;
        protected internal SBStringList.TElStringList FHeader;
        protected internal int FMethod;
        protected internal string FURL;

        /// <summary>
        /// The header list must exist before Clear runs, because Clear calls FHeader.Clear on it.
        /// </summary>
        public TElOAuth2Request()
        {
            FHeader = new SBStringList.TElStringList();
            Clear();
        }

        public void Clear()
        {
            SBUtils.__Global.SetLength(ref FBody, 0);
            FHeader.Clear();
            FMethod = 0;
            FURL = SBStrUtils.__Global.EmptyString;
        }

        public byte[] Body
        {
            get { return FBody; }
        }

        public SBStringList.TElStringList Header
        {
            get { return FHeader; }
        }

        public int Method
        {
            get { return FMethod; }
        }

        public string URL
        {
            get { return FURL; }
        }
    }
}
