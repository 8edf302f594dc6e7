using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;

namespace IXVEVO.Tests
{
    /// <summary>
    /// Mono's WebBrowser has no page engine here: its host is Mono's NullBrowser, which drops the URLs
    /// it is given and has no document to write a page into. This proxy sits between a WebBrowser and
    /// that host and keeps the last page the browser was handed: the URL it navigated to, or the HTML
    /// written as its DocumentText.
    /// </summary>
    public class BrowserRecorder : RealProxy
    {
        private readonly object host;
        private readonly BrowserRecorder owner;

        public string Page;

        public BrowserRecorder(WebBrowser browser)
            : base(typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance).FieldType)
        {
            FieldInfo webHost = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
            host = webHost.GetValue(browser);
            owner = this;
            webHost.SetValue(browser, GetTransparentProxy());
        }

        private BrowserRecorder(BrowserRecorder owner, Type type, object host)
            : base(type)
        {
            this.owner = owner;
            this.host = host;
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object result = host == null ? null : method.Invoke(host, call.Args);
            switch (call.MethodName)
            {
                case "get_Navigation":
                case "get_Document":
                case "get_DocumentElement":
                    result = new BrowserRecorder(owner, method.ReturnType, result).GetTransparentProxy();
                    break;
                case "Go":
                case "set_OuterHTML":
                    owner.Page = call.Args[0] as string ?? owner.Page;
                    break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
