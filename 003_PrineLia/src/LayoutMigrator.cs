/*
 * Base class for one legacy-layout migration step. Subclasses implement Migrate to read the legacy
 * document and write into the target layout, using a namespace manager that binds the def prefix.
 */
using System.Xml;
using System.Xml.Linq;
using BrameVan.Portable.GlobalData;

namespace PrineLia
{
    public abstract class LayoutMigrator
    {
        protected XmlNamespaceManager XmlNamespaceResolver { get; private set; }

        public LayoutMigrator()
        {
            this.XmlNamespaceResolver = new XmlNamespaceManager(new NameTable());
            this.XmlNamespaceResolver.AddNamespace("def", "http://www.zenvito.com");
        }

        public abstract void Migrate(XDocument FXIUserLayoutDoc, ApplicationLayout OCXDefAppLayout);
    }
}
