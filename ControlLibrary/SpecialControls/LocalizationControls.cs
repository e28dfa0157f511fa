using System.Windows.Controls;

namespace ControlLibrary.SpecialControls
{
    public enum E_VisibleLanguage
    {
        LanguageRu,
        LanguageEn
    }

    /// <summary>
    /// Основной язык, на котором показываются названия (Name1 - русское, Name2 - другое).
    /// </summary>
    public static class LocalizationControls
    {
        public static E_VisibleLanguage MainLanguage { get; set; }
    }

    /// <summary>
    /// Выбор одного элемента; показывает Name1 или Name2 по основному языку.
    /// </summary>
    public class LocalizationSingleSelectionControl : ComboBox
    {
        public LocalizationSingleSelectionControl()
        {
            DisplayMemberPath = LocalizationControls.MainLanguage == E_VisibleLanguage.LanguageRu ? "Name1" : "Name2";
        }
    }
}
