/*
 * Entry kinds for DocumentNode; BuildInfo maps xml rows to cheetah.
 */
namespace IXVEVO.Doc
{
    public enum DocumentType { html, category, cheetah, pdf };
}
