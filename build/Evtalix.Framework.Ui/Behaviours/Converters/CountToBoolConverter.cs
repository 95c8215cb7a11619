using System.Windows;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  /// <summary>
  ///   Конвертер, преобразует count int value to bool, if = 0 return false, else return true
  /// </summary>
  [ValueConversion(typeof(int), typeof(bool))]
  public class CountToBoolConverter : IntToBoolConverter
  {
    /// <summary>
    /// Value 0 with inverted results: any non-zero count gives true, and zero or null gives false.
    /// </summary>
    public CountToBoolConverter()
    {
      Value = 0;
      IfEqualValue = false;
      IfNotEqualValue = true;
      IfNullValue = false;
    }
  }
}
