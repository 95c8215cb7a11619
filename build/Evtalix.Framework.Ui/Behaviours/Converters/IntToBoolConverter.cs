using System;
using System.Windows;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  /// <summary>
  ///   Конвертер, преобразует число в Boolean
  ///   если Value не равно null, то результатом конвретации будет сравнение Value и параметра Value в
  ///   конвертере, например: IfEqualValue 
  ///   значение IfEqualValue если числа равны, или IfNotEqualValue если числа не равны
  /// </summary>
  [ValueConversion(typeof(int), typeof(bool))]
  public class IntToBoolConverter : IntToObjectConverter<bool>
  {
    /// <summary>
    /// Defaults give true only when the number equals Value; null gives false.
    /// </summary>
    public IntToBoolConverter()
    {
      IfEqualValue = true;
      IfNotEqualValue = false;
      IfNullValue = false;
    }
  }
}
