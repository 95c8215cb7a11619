using System;

namespace Evtalix.Model.Base
{
    /// <summary>
    /// Represents a wrapper class for value which can be not supported in import or export.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public struct Supportable<T> : ISupportableObject
    {
        /// <summary>
        /// Holds the value of the field.
        /// </summary>
        private T _value;

        /// <summary>
        /// A default struct has this flag false, so only values built through the implicit
        /// conversion or an explicit set count as supported.
        /// </summary>
        private bool _isSupported;
        private bool _hasValue;

        /// <summary>
        /// Gets/sets the value.
        /// </summary>
        public T Value {
            get => _value;
            set {
                _value = value;
                // A default struct has HasValue false. For non-nullable value types any assigned
                // value makes it true, including 0.
                _hasValue = value != null;
            }
        }

        /// <summary>
        /// Gets/sets the value indicating if this value is supported.
        /// </summary>
        public bool IsSupported {
            get { return _isSupported; }
            set { _isSupported = value; }
        }

        /// <summary>
        /// Gets value indicating if this value is not null.
        /// </summary>
        public bool HasValue => _hasValue;

        #region Overrides of ValueType

        /// <summary>
        /// Gets the string value of this instance.
        /// </summary>
        /// <returns>The string value of this instance.</returns>
        public override string ToString()
        {
            // With no value this returns an empty string rather than throwing on a null Value.
            if (!HasValue) {
                return string.Empty;
            } else return Value.ToString();
        }

        #endregion Overrides of ValueType

        /// <summary>
        /// Implicitly converts given value to Supportable class with value set.
        /// </summary>
        /// <param name="actual">The value to use.</param>
        /// <returns>Initialized instance with value set to Value property.</returns>
        public static implicit operator Supportable<T>(T actual)
        {
            // Any raw T converts to a supported wrapper, including null. For example,
            // Supportable<string> s = null gives IsSupported true and HasValue false.
            return new Supportable<T>() { IsSupported = true, Value = actual };
        }

        /// <summary>
        /// Compares two Supportable instances for equality.
        /// </summary>
        /// <param name="x">The left side operand.</param>
        /// <param name="y">The right side operand.</param>
        /// <returns>True if x is equal to y. False otherwise.</returns>
        public static bool operator == (Supportable<T> x, Supportable<T> y)
        {
            // Uses the default ValueType.Equals, which compares the value, the supported flag and
            // the has-value flag field by field.
            try {
                return x.Equals(y);
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Compares two Supportable instances for inequality.
        /// </summary>
        /// <param name="x">The left side operand.</param>
        /// <param name="y">The right side operand.</param>
        /// <returns>False if x is equal to y. True otherwise.</returns>
        public static bool operator != (Supportable<T> x, Supportable<T> y)
        {
            try {
                return !x.Equals(y);
            } catch (Exception) {
                // If Equals throws, == and != both return false, so a failed comparison reports
                // neither equal nor unequal.
                return false;
            }
        }

        /// <summary>
        /// Implicitly converts given Supportable class to non-supportable class.
        /// </summary>
        /// <param name="actual">The original value.</param>
        /// <returns>The value of the Value property.</returns>
        public static implicit operator T(Supportable<T> actual)
        {
            // Drops the IsSupported flag, so an unsupported value converts silently to its Value,
            // or default(T) when unset.
            return actual.Value;
        }

        /// <summary>
        /// Serves as a hash function for the value held by the Value property of this instance.
        /// </summary>
        /// <returns>
        /// A hash code for the value held by the Value property of this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes only Value and ignores the flags, so wrappers that differ only in IsSupported
            // share a hash code.
            return this.Value != null ? this.Value.GetHashCode() : 0;
        }
    }
}
