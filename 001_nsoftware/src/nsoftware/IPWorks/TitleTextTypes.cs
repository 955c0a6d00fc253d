/*
 * Three title text formats, numbered 0 to 2: plain text, HTML, XHTML.
 */
namespace nsoftware.IPWorks{
public enum TitleTextTypes{ttText /* 0 */, ttHTML /* 1 */, ttXHTML /* 2 */}

}
