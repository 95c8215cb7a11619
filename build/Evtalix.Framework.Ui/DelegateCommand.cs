/*
 * Adapts parameterless actions and conditions to a base command that works with object parameters,
 * wrapping each one so the parameter is ignored; the expression overloads compile their condition
 * and chain to the Func<bool> constructors.
 */
using System;
using System.Linq.Expressions;

namespace Evtalix.Framework.Ui
{
    public class DelegateCommand : DelegateCommandBase<object>
    {
        public DelegateCommand() : base()
        {
        }

        public DelegateCommand(Func<bool> canExecute) : base(o => canExecute())
        {
        }

        /// <summary>
        /// Compiles the expression once, at construction, and hands the delegate to the
        /// Func&lt;bool&gt; constructor.
        /// </summary>
        public DelegateCommand(Expression<Func<bool>> canExecute, bool isExpression) : this(canExecute.Compile())
        {
        }

        public DelegateCommand(Action func)
            : base()
        {
            // The wrapper fits the base's object-parameter shape and drops the parameter.
            _executeMethods.Add(o => { func(); });
        }

        public DelegateCommand(Action func, Func<bool> canExecute) : base(o => canExecute())
        {
            _executeMethods.Add(o => { func(); });
        }

        public DelegateCommand(Action func, Expression<Func<bool>> canExecute, bool isExpression): this(canExecute.Compile())
        {
            _executeMethods.Add(o => { func(); });
        }
    }
}
