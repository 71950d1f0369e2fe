using System.Collections.Generic;

namespace Launcher
{
    /// <summary>
    /// Класс описывает меню блока для вкладки общение
    /// </summary>
    public class CmmBlockEntity
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Order in this list is the display order CommunityContent builds. Priority is copied from
        /// web data but not used for sorting here.
        /// </summary>
        public List<CmmBtnEntity> CmmBtnsEntities { get; set; }
        /// <summary>
        /// Holds either a resource key such as "vector_youtube" for the default blocks or the raw
        /// image value from the web.
        /// </summary>
        public string Image { get; set; }
        /// <summary>
        /// True only for blocks made by CreateDefault.
        /// </summary>
        public bool DefaultContent { get; set; }
    }
}
