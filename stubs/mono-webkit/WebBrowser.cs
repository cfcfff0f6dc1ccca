// Stand-in for Mono's web browser engine: the assembly "mono-webkit" that Mono.WebBrowser loads
// when MONO_BROWSER_ENGINE=webkit (no real engine runs here). It loads the page over HTTP
// (http_proxy is honoured), follows redirects, and gives WinForms' WebBrowser a document whose
// elements are found by tag name, with their attributes (href made absolute against the final
// URL, as a browser does) and inner text. The load events come from the message loop after
// Navigate has returned; a page that gets no answer never completes. Nothing is drawn, and
// members that nothing calls do nothing.
namespace Mono.WebKit
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;
    using Mono.WebBrowser;
    using Mono.WebBrowser.DOM;

#pragma warning disable 67
    public class WebBrowser : IWebBrowser, INavigation
    {
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private string strUrl;
        private Document document;

        public WebBrowser()
        {
            timer.Interval = 1;
            timer.Tick += delegate { timer.Stop(); LoadPage(); };
        }

        /// <summary>ページを読み、読み終わりを知らせる</summary>
        private void LoadPage()
        {
            string strHtml;
            string strFinalUrl;
            try
            {
                using (WebResponse res = WebRequest.Create(strUrl).GetResponse())
                {
                    strHtml = ReadAll(res);
                    strFinalUrl = res.ResponseUri.AbsoluteUri;
                }
            }
            catch (WebException ex)
            {
                // エラーページも応答のうち。応答が無いときは読み終わらない
                if (ex.Response == null)
                {
                    return;
                }
                strHtml = ReadAll(ex.Response);
                strFinalUrl = ex.Response.ResponseUri.AbsoluteUri;
            }

            LoadStarted?.Invoke(this, new LoadStartedEventArgs(strFinalUrl, ""));
            document = new Document(strFinalUrl, strHtml);
            LoadCommited?.Invoke(this, new LoadCommitedEventArgs(strFinalUrl));
            LoadFinished?.Invoke(this, new LoadFinishedEventArgs(strFinalUrl));
        }

        private static string ReadAll(WebResponse res)
        {
            using (StreamReader sr = new StreamReader(res.GetResponseStream()))
            {
                return sr.ReadToEnd();
            }
        }

        public void Go(string url)
        {
            strUrl = url;
            document = null;
            timer.Start();
        }

        public void Go(string url, LoadFlags flags) { Go(url); }
        public IDocument Document => document;
        public INavigation Navigation => this;
        public bool Load(IntPtr handle, int width, int height) => true;
        public bool Initialized => true;

        public void Activate() { }
        public void Deactivate() { }
        public void ExecuteScript(string script) { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Render(byte[] data) { }
        public void Render(string html) { }
        public void Render(string html, string uri, string contentType) { }
        public void Resize(int width, int height) { }
        public void Shutdown() { }
        public bool Offline { get; set; }
        public IWindow Window => null;
        public bool Back() => false;
        public bool Forward() => false;
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Home() { }
        public void Reload() { }
        public void Reload(ReloadOption option) { }
        public void Stop() { }
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;

        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event EventHandler Focus;
        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event LoadStartedEventHandler LoadStarted;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event ProgressChangedEventHandler ProgressChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;
    }

    /// <summary>読み込んだページ</summary>
    public class Document : Node, IDocument
    {
        private string strHtml;

        public Document(string url, string html)
        {
            Url = url;
            strHtml = html;
        }

        public string Url { get; }

        public IElementCollection GetElementsByTagName(string id)
        {
            Elements col = new Elements();
            string strPattern = "<" + Regex.Escape(id) + @"\b([^>]*)>(.*?)</" + Regex.Escape(id) + @"\s*>";
            foreach (Match m in Regex.Matches(strHtml, strPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                col.Add(new Element(this, m.Groups[1].Value, m.Groups[2].Value));
            }
            return col;
        }

        public IAttribute CreateAttribute(string name) => null;
        public IElement CreateElement(string tagName) => null;
        public IElement GetElement(int x, int y) => null;
        public IElement GetElementById(string id) => null;
        public string InvokeScript(string script) => null;
        public void Write(string text) { }
        public IElement Active => null;
        public string ActiveLinkColor { get; set; }
        public IElementCollection Anchors => null;
        public IElementCollection Applets => null;
        public string BackColor { get; set; }
        public string Background { get; set; }
        public IElement Body => null;
        public string Charset { get; set; }
        public string Cookie { get; set; }
        public IDocumentType DocType => null;
        public IElement DocumentElement => null;
        public string Domain => null;
        public string ForeColor { get; set; }
        public IElementCollection Forms => null;
        public IElementCollection Images => null;
        public IDOMImplementation Implementation => null;
        public string LinkColor { get; set; }
        public IElementCollection Links => null;
        public IStylesheetList Stylesheets => null;
        public string Title { get; set; }
        public string VisitedLinkColor { get; set; }
        public IWindow Window => null;
        public event EventHandler LoadStopped;
    }

    /// <summary>タグひとつ</summary>
    public class Element : Node, IElement
    {
        private Document owner;
        private Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Element(Document aOwner, string strAttributes, string strInner)
        {
            owner = aOwner;
            foreach (Match m in Regex.Matches(strAttributes, @"([\w-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+))"))
            {
                attributes[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value);
            }
            InnerHTML = strInner;
            InnerText = WebUtility.HtmlDecode(Regex.Replace(strInner, "<[^>]*>", ""));
        }

        public string GetAttribute(string name)
        {
            string strValue;
            if (!attributes.TryGetValue(name, out strValue))
            {
                return "";
            }
            Uri uri;
            if (name.Equals("href", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(new Uri(owner.Url), strValue, out uri))
            {
                return uri.AbsoluteUri;
            }
            return strValue;
        }

        public bool HasAttribute(string name) => attributes.ContainsKey(name);
        public void SetAttribute(string name, string value) { attributes[name] = value; }
        public string InnerHTML { get; set; }
        public string InnerText { get; set; }

        public IElement AppendChild(IElement child) => null;
        public void Blur() { }
        public void Focus() { }
        public IElementCollection GetElementsByTagName(string id) => null;
        public void ScrollIntoView(bool alignWithTop) { }
        public IElementCollection All => null;
        public IElementCollection Children => null;
        public int ClientHeight => 0;
        public int ClientWidth => 0;
        public Stream ContentStream => null;
        public bool Disabled { get; set; }
        public int OffsetHeight => 0;
        public int OffsetLeft => 0;
        public IElement OffsetParent => null;
        public int OffsetTop => 0;
        public int OffsetWidth => 0;
        public string OuterHTML { get; set; }
        public string OuterText { get; set; }
        public int ScrollHeight => 0;
        public int ScrollLeft { get; set; }
        public int ScrollTop { get; set; }
        public int ScrollWidth => 0;
        public string Style { get; set; }
        public int TabIndex { get; set; }
        public string TagName => null;
    }

    /// <summary>タグの一覧</summary>
    public class Elements : ArrayList, IElementCollection
    {
        IElement IElementCollection.this[int index] { get { return (IElement)this[index]; } set { this[index] = value; } }
        INode INodeList.this[int index] { get { return (INode)this[index]; } set { this[index] = value; } }
    }

    /// <summary>文書とタグに共通の、使われない部分</summary>
    public abstract class Node : INode
    {
        public INode AppendChild(INode child) => null;
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void FireEvent(string eventName) { }
        public INode InsertBefore(INode newChild, INode refChild) => null;
        public INode RemoveChild(INode child) => null;
        public INode ReplaceChild(INode newChild, INode oldChild) => null;
        public IntPtr AccessibleObject => IntPtr.Zero;
        public IAttributeCollection Attributes => null;
        public INodeList ChildNodes => null;
        public INode FirstChild => null;
        public INode LastChild => null;
        public string LocalName => null;
        public INode Next => null;
        public IDocument Owner => null;
        public INode Parent => null;
        public INode Previous => null;
        public NodeType Type => NodeType.Element;
        public string Value { get; set; }
        public event NodeEventHandler Click, DoubleClick, KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseOver, MouseUp, OnBlur, OnFocus;
    }
#pragma warning restore 67
}
