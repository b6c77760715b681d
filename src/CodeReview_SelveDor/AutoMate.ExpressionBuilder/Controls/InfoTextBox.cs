using System.Windows.Controls;

namespace AutoMate.ExpressionBuilder
{
    #region InfoTextBox
    /// <summary>
    /// The filter box of the Expression Builder
    /// </summary>
    public class InfoTextBox : TextBox
    {
    }
    #endregion
}
