/*
 * Holds a model's title, subtitle and job number as text, each starting empty; the setters store
 * any value given, null included.
 */
namespace ZenviNia.Structure
{
    public partial class StructureAnalysisModel
    {
        public class ModelInformation
        {
            public string Title { get { return title; } set { title = value; } }
            public string SubTitle { get { return subTitle; } set { subTitle = value; } }
            public string JobNumber { get { return jobNumber; } set { jobNumber = value; } }
            private string title = "", subTitle = "", jobNumber = "";
        }
    }
}
