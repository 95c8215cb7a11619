// Stand-in for DevExpress.Data: custom summary arguments and the filter criteria the project builds in code,
// written out in the criteria language ("[Field] = 5 Or [Field] = 6").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data
{
    /// <summary>
    /// DevExpress's enum also has Calculate, the per-row step between these two; this stub has only
    /// the two ends.
    /// </summary>
    public enum CustomSummaryProcess { Start, Finalize }

    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(CustomSummaryProcess summaryProcess) => SummaryProcess = summaryProcess;

        public CustomSummaryProcess SummaryProcess { get; }
    }
}

namespace DevExpress.Data.Filtering
{
#pragma warning disable 660, 661 // == and != build criteria; equality stays by reference.
    public abstract class CriteriaOperator
    {
        public static BinaryOperator operator ==(CriteriaOperator left, CriteriaOperator right) => new BinaryOperator(left, right, "=");

        public static BinaryOperator operator !=(CriteriaOperator left, CriteriaOperator right) => new BinaryOperator(left, right, "<>");

        /// <summary>Or-joins two criteria; nested Or groups are flattened, so a | b | c reads "a Or b Or c".</summary>
        public static CriteriaOperator operator |(CriteriaOperator left, CriteriaOperator right)
            => new GroupOperator(new[] { left, right }.SelectMany(c => c is GroupOperator g ? g.Operands : new[] { c }));
    }
#pragma warning restore 660, 661

    public class OperandProperty : CriteriaOperator
    {
        private readonly string _name;

        public OperandProperty(string propertyName) => _name = propertyName;

        public override string ToString() => "[" + _name + "]";
    }

    public class OperandValue : CriteriaOperator
    {
        private readonly object _value;

        public OperandValue(object value) => _value = value;

        public override string ToString()
        {
            switch (_value)
            {
                case null: return "?";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case DateTime d: return "#" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return _value.ToString();
            }
        }
    }

    public class BinaryOperator : CriteriaOperator
    {
        private readonly CriteriaOperator _left, _right;
        private readonly string _sign;

        /// <summary>
        /// Internal here, so only == and != make one; DevExpress's BinaryOperator has public
        /// constructors.
        /// </summary>
        internal BinaryOperator(CriteriaOperator left, CriteriaOperator right, string sign)
        {
            _left = left;
            _right = right;
            _sign = sign;
        }

        public override string ToString() => _left + " " + _sign + " " + _right;
    }

    /// <summary>
    /// Internal and Or-only here; DevExpress's GroupOperator is public and can also join its
    /// operands with And.
    /// </summary>
    internal class GroupOperator : CriteriaOperator
    {
        internal readonly CriteriaOperator[] Operands;

        internal GroupOperator(IEnumerable<CriteriaOperator> operands) => Operands = operands.Where(o => !(o is null)).ToArray();

        public override string ToString() => string.Join(" Or ", Operands.Select(o => o.ToString()));
    }
}
