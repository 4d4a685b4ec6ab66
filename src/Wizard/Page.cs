/*
 * Holds one wizard page's title, description and target variable name.
 */
namespace Norvilin.TemplateManager
{
	internal class Page
	{
		public string title;
		public string description;
		public string variablename;
	}
}
