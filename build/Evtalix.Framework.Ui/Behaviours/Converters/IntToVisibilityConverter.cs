using System.Windows;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  /// <summary>
  ///   Конвертер, преобразует число в видимость
  ///   если Value не равно null, то результатом конвретации будет сравнение Value и параметра Value в
  ///   конвертере, например: IfEqualVisibility 
  ///   значение IfEqualVisibility если числа равны, или IfNotEqualVisibility если числа не равны
  /// </summary>
  [ValueConversion(typeof(int), typeof(Visibility))]
  public class IntToVisibilityConverter : IntToObjectConverter<Visibility>
  {
    /// <summary>
    /// Defaults hide the element when the number equals Value or is null, and show it otherwise.
    /// </summary>
    public IntToVisibilityConverter()
    {
      IfEqualValue = Visibility.Collapsed;
      IfNotEqualValue = Visibility.Visible;
      IfNullValue = Visibility.Collapsed;
    }
  }
}
