/*
 * Checks and cleans values from the configuration view before they reach the model. Each setter
 * trims its input or swaps in a default. It writes to the model only when the result differs from
 * the stored value, and returns that result as an object. Every write goes through a model
 * property, so each one raises that property's change event.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    internal class Controller : IController
    {
        private IModel model;

        public Controller(IModel model)
        {
            this.model = model;
        }

        public object SaveConfig()
        {
            this.model.SaveConfig();

            return null;
        }

        public object SetHost(string s)
        {
            // Trim is called before any check, so a null argument throws. The comparison uses the
            // trimmed text, so input that differs only by surrounding spaces writes nothing.
            s = s.Trim();

            if (s != this.model.Host)
            {
                // The blank fallback applies only when the trimmed text differs from the stored
                // host. If the host is already empty, an empty input is returned unchanged.
                if (String.IsNullOrWhiteSpace(s))
                {
                    s = "10.253.201.100";
                }

                this.model.Host = s;
            }

            return s;
        }

        public object SetPort(int n)
        {
            if (n != this.model.Port)
            {
                // For example, 0 or -5 is replaced by the default port, unless the stored port
                // already equals that input.
                if (n <= 0)
                {
                    n = 16405;
                }
                this.model.Port = n;
            }

            return n;
        }

        public object SetKey(string s)
        {
            s = s.Trim();
            if (s != this.model.Key)
            {
                if (String.IsNullOrWhiteSpace(s))
                {
                    s = "YOUR_KEY";
                }

                this.model.Key = s;
            }

            return s;
        }

        public object SetTransactionFilter(string s)
        {
            s = s.Trim();
            if (s != this.model.TransactionFilter)
            {
                // Collapses runs of asterisks into one: "a***b" becomes "a**b" on the first pass
                // and "a*b" on the second.
                while (s.Contains("**"))
                {
                    s = s.Replace("**", "*");
                }

                this.model.TransactionFilter = s;
            }

            return s;
        }

        public object SetDisableConnectionCache(Boolean b)
        {
            if (b != this.model.DisableConnectionCache)
            {
                this.model.DisableConnectionCache = b;
            }

            return b;
        }

        public object SetEnableIndexingSupport(Boolean b)
        {
            if (b != this.model.EnableIndexingSupport)
            {
                this.model.EnableIndexingSupport = b;
            }

            return b;
        }

        public object SetEnableSynonymsSupport(Boolean b)
        {
            if (b != this.model.EnableSynonymsSupport)
            {
                this.model.EnableSynonymsSupport = b;
            }

            return b;
        }
    }
}
