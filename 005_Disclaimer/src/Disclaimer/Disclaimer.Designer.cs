namespace Disclaimer.Disclaimer
{
    using System.ComponentModel;

    [ToolboxItem(false)]
    public partial class Disclaimer
    {
        /// <summary>
        /// The path of the .ascx file that represents the portion of UI to render is defined here
        /// </summary>
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/Disclaimer/Disclaimer/DisclaimerUserControl.ascx";
    }
}
