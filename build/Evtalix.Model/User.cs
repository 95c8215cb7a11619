/*
 * User entity whose properties all use one pattern: each setter compares the new value with the
 * stored one and returns early when they match, so NotifyOfPropertyChange fires only on a real
 * change. Strings compare ordinally, nullable values with Nullable.Equals, and reference types
 * with object.Equals. Equality through IEquatable<User> looks only at the inherited Id, so two
 * instances with different names but the same Id count as equal.
 */
using Evtalix.Model.Base;

namespace Evtalix.Model
{
	public class User : EntityBase, System.IEquatable<User>
	{
        private string _login;
        private string _eMail;
        private string _firstName;
        private string _lastName;
        private bool? _isAvatarEmpty;
        /// <summary>
        /// Holds the avatar as a task yielding bytes, so readers await it; the setter stores the
        /// task itself, not its result.
        /// </summary>
        private System.Threading.Tasks.Task<byte[]> _avatar;
        private int? _customerId;
        private string _customerName;
        private int _roleId;
        private string _roleName;
        private bool _isGroup;
        /// <summary>
        /// Maps int keys to string values; the setter keeps the given dictionary reference rather
        /// than copying it.
        /// </summary>
        private System.Collections.Generic.IDictionary<int, string> _roles;

        public string Login {
            get => _login;
            set {
                // Ordinal comparison is case-sensitive: changing "ann" to "Ann" counts as a change
                // and notifies, while null to null does not.
                if (string.Equals(_login, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _login = value;
                this.NotifyOfPropertyChange(nameof(Login));
            }
        }

        public string EMail {
            get => _eMail;
            set {
                if (string.Equals(_eMail, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _eMail = value;
                this.NotifyOfPropertyChange(nameof(EMail));
            }
        }

        public string FirstName {
            get => _firstName;
            set {
                if (string.Equals(_firstName, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _firstName = value;
                this.NotifyOfPropertyChange(nameof(FirstName));
            }
        }

        public string LastName {
            get => _lastName;
            set {
                if (string.Equals(_lastName, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _lastName = value;
                this.NotifyOfPropertyChange(nameof(LastName));
            }
        }

        public bool? IsAvatarEmpty {
            get => _isAvatarEmpty;
            set {
                // Nullable.Equals treats two nulls as equal and null as different from false, so
                // going from null to false notifies.
                if (System.Nullable.Equals(IsAvatarEmpty, value)) {
                    return;
                }

                _isAvatarEmpty = value;
                this.NotifyOfPropertyChange(nameof(IsAvatarEmpty));
            }
        }

        public System.Threading.Tasks.Task<byte[]> Avatar {
            get => _avatar;
            set {
                // object.Equals handles null on either side, then defers to the task's own Equals;
                // assigning the same task instance again is skipped.
                if (object.Equals(Avatar, value)) {
                    return;
                }

                _avatar = value;
                this.NotifyOfPropertyChange(nameof(Avatar));
            }
        }

        public int? CustomerId {
            get => _customerId;
            set {
                if (System.Nullable.Equals(CustomerId, value)) {
                    return;
                }

                _customerId = value;
                this.NotifyOfPropertyChange(nameof(CustomerId));
            }
        }

        public string CustomerName {
            get => _customerName;
            set {
                if (string.Equals(_customerName, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _customerName = value;
                this.NotifyOfPropertyChange(nameof(CustomerName));
            }
        }

        public int RoleId {
            get => _roleId;
            set {
                if (_roleId == value) {
                    return;
                }

                _roleId = value;
                this.NotifyOfPropertyChange(nameof(RoleId));
            }
        }

        public string RoleName {
            get => _roleName;
            set {
                if (string.Equals(_roleName, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _roleName = value;
                this.NotifyOfPropertyChange(nameof(RoleName));
            }
        }

        public bool IsGroup {
            get => _isGroup;
            set {
                if (_isGroup == value) {
                    return;
                }

                _isGroup = value;
                this.NotifyOfPropertyChange(nameof(IsGroup));
            }
        }

        public System.Collections.Generic.IDictionary<int, string> Roles {
            get => _roles;
            set {
                // Same null-tolerant check as Avatar; a different dictionary with identical
                // entries notifies unless its type overrides Equals.
                if (object.Equals(Roles, value)) {
                    return;
                }

                _roles = value;
                this.NotifyOfPropertyChange(nameof(Roles));
            }
        }

        public bool Equals(User other)
        {
            // User does not overload ==, so this is a null reference check; a null argument yields
            // false rather than throwing.
            if (other == null) {
                return false;
            }

            // Only Id decides equality; login, names and role are ignored.
            return Id.Equals(other.Id);
        }
	}
}
