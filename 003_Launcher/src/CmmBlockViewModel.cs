/*
 * Holds one Community tab block for display: priority, category, image URL string, its button
 * entities, and whether it came from built-in default content.
 */
using System.Collections.Generic;

namespace Launcher
{
    /// <summary>
    /// Класс описывает подборку контента вкладки "Общение"
    /// </summary>
    public class CmmBlockViewModel
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public string Category { get; set; }
        public List<CmmBtnEntity> CmmBtnsEntities { get; set; }
        public string ImageUrl { get; set; }
        public bool DefaultContent { get; set; }
    }
}
