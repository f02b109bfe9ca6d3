namespace AlneZo.SetupUI.Helpers
{
    /// <summary>
    /// Each view model's MulitLang; its change is raised when the language changes.
    /// </summary>
    public class MulitLangHelper
    {
    }
}
