/*
 * XML-serializable wrapper for one text value that keeps it in a field until a SingleValueList is
 * attached. Then reads use the list's get_Label() and writes update both the field and the list's
 * Caption. SetList replays the stored text into the new list.
 */
namespace VelneNo.Syntax
{
    [System.Xml.Serialization.XmlRootAttribute("QuickInfoCollection")]
    internal partial class QuickInfoSettings
    {
        private string text;
        private VelneNo.Syntax.SingleValueList fos;
        public QuickInfoSettings()
        {
        }
        
        public QuickInfoSettings(VelneNo.Syntax.SingleValueList list) : 
                this()
        {
            this.fos = list;
        }
        
        public virtual void SetList(VelneNo.Syntax.SingleValueList list)
        {
            this.fos = list;
            this.Text(this.text);
        }
        
        public string Text()
        {
            if ((this.fos == null))
            {
                return this.text;
            }
            return this.fos.get_Label();
        }
        
        public void Text(string value)
        {
            this.text = value;
            if ((this.fos != null))
            {
                this.fos.Caption(value);
            }
        }
    }
}
