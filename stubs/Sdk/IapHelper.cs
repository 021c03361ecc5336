// Stands in for the publisher SDK's sub-objects reached through PluginManager (internalSDk, iapPlugin,
// sharePlugin, moreGame). The game never names these types; they live in IapHelper so that the namespace,
// which two scripts import, exists. Each records what it is asked in `calls`.
using System.Collections.Generic;

namespace IapHelper
{
    public class InternalSdk
    {
        public readonly List<string> calls = new List<string>();

        public void popAlertDialog(string message)
        {
            calls.Add("popAlertDialog(" + message + ")");
        }

        public void rateUs()
        {
            calls.Add("rateUs()");
        }
    }

    public class IapPlugin
    {
        public readonly List<string> calls = new List<string>();
        readonly PluginManager owner;

        public IapPlugin(PluginManager owner)
        {
            this.owner = owner;
        }

        // Start, unpaid (OnPurchaseFailedEvent(id)), end.
        public void PurchaseById(string id, SkuType type)
        {
            calls.Add("PurchaseById(" + id + ", " + type + ")");
            owner.AnswerPurchase(id);
        }

        // Start, no products (OnRestoreQuerySuccessEvent with none), end.
        public void RestoreAllPurchases()
        {
            calls.Add("RestoreAllPurchases()");
            owner.AnswerRestore();
        }
    }

    public class SharePlugin
    {
        public readonly List<string> calls = new List<string>();

        public void SaveImage(string title, byte[] data, int length)
        {
            calls.Add("SaveImage(" + title + ", " + length + ")");
        }

        public void ShareToFacebook(string text, string path)
        {
            calls.Add("ShareToFacebook(" + text + ", " + path + ")");
        }

        public void ShareToTwitter(string text, string path)
        {
            calls.Add("ShareToTwitter(" + text + ", " + path + ")");
        }

        public void ShareToEmail(string subject, string body, string path)
        {
            calls.Add("ShareToEmail(" + subject + ", " + body + ", " + path + ")");
        }
    }

    public class MoreGame
    {
        public readonly List<string> calls = new List<string>();

        public void show(int style)
        {
            calls.Add("show(" + style + ")");
        }
    }
}
