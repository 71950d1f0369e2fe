/*
 * Describes one Community tab button: its heading, body text, button caption, link and optional
 * tooltip, with CanInfo derived from the tooltip.
 */
namespace Launcher
{
    /// <summary>
    /// Класс описывает блок контента вкладки "Общение"
    /// </summary>
    public class CmmBtnEntity
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public string Header { get; set; }
        public string Button { get; set; }
        public string Url { get; set; }
        public string Body { get; set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// Computed on every read: true only when ToolTip is neither null nor empty, so an empty
        /// tooltip yields false.
        /// </summary>
        public bool CanInfo { get { return !string.IsNullOrEmpty(this.ToolTip); } }
    }
}
