// Stand-in for mshtml.IHTMLDocument (Microsoft HTML Object Library), the base interface of 003's
// fragment src/mshtml/IHTMLDocument2.cs; the code calls nothing on it.
namespace mshtml
{
    public interface IHTMLDocument
    {
    }
}
