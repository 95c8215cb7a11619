/*
 * Holds a role with its name, hourly rate and a set of permission flags. It also holds member
 * permission references, kept both as string IDs and as MemberPermission objects. Most properties
 * are optional data members that still emit defaults, so false flags and a zero rate are written
 * out. Four members carry no DataMember at all.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.Role")]
	public class Role
	{

		/// <summary>
		/// User.RoleID holds this value to tie a user to a role.
		/// </summary>
		[DataMember(Name = "RoleID", IsRequired = false, EmitDefaultValue = true)]
		public int RoleID { get; set; }

		[DataMember(Name = "Name", IsRequired = false, EmitDefaultValue = true)]
		public string Name { get; set; }

		[DataMember(Name = "Description", IsRequired = false, EmitDefaultValue = true)]
		public string Description { get; set; }

		/// <summary>
		/// HourlyRate is a non-nullable decimal, so a missing value reads as 0 rather than null.
		/// </summary>
		[DataMember(Name = "HourlyRate", IsRequired = false, EmitDefaultValue = true)]
		public decimal HourlyRate { get; set; }

		[DataMember(Name = "CanManage", IsRequired = false, EmitDefaultValue = true)]
		public bool CanManage { get; set; }

		[DataMember(Name = "CanCreateGroupEvents", IsRequired = false, EmitDefaultValue = true)]
		public bool CanCreateGroupEvents { get; set; }

		[DataMember(Name = "CanAccessReports", IsRequired = false, EmitDefaultValue = true)]
		public bool CanAccessReports { get; set; }

		[DataMember(Name = "CanAccessCustomerReports", IsRequired = false, EmitDefaultValue = true)]
		public bool CanAccessCustomerReports { get; set; }

		[DataMember(Name = "CanAccessReportGenerator", IsRequired = false, EmitDefaultValue = true)]
		public bool CanAccessReportGenerator { get; set; }

		[DataMember(Name = "CanCreateProjects", IsRequired = false, EmitDefaultValue = true)]
		public bool CanCreateProjects { get; set; }

		[DataMember(Name = "CanAccessProjects", IsRequired = false, EmitDefaultValue = true)]
		public bool CanAccessProjects { get; set; }

		[DataMember(Name = "CanAddPortfolios", IsRequired = false, EmitDefaultValue = true)]
		public bool CanAddPortfolios { get; set; }

		[DataMember(Name = "CanManageAllPortfolios", IsRequired = false, EmitDefaultValue = true)]
		public bool CanManageAllPortfolios { get; set; }

		[DataMember(Name = "CanAccessBillingInformation", IsRequired = false, EmitDefaultValue = true)]
		public bool CanAccessBillingInformation { get; set; }

		[DataMember(Name = "CanManageOwnVacations", IsRequired = false, EmitDefaultValue = true)]
		public bool CanManageOwnVacations { get; set; }

		[DataMember(Name = "CanManageOtherPeopleVacations", IsRequired = false, EmitDefaultValue = true)]
		public bool CanManageOtherPeopleVacations { get; set; }

		[DataMember(Name = "CanManageCustomers", IsRequired = false, EmitDefaultValue = true)]
		public bool CanManageCustomers { get; set; }

		/// <summary>
		/// CanAddForm and CanManageForm carry no DataMember attribute, unlike the flags above. They
		/// therefore have no explicit name, IsRequired or EmitDefaultValue setting.
		/// </summary>
		public bool CanAddForm { get; set; }

		public bool CanManageForm { get; set; }

		[DataMember(Name = "InternalRoleID", IsRequired = false, EmitDefaultValue = true)]
		public int? InternalRoleID { get; set; }

		/// <summary>
		/// The bare DataMember uses the defaults, IsRequired false and EmitDefaultValue true, so it
		/// behaves like the fuller attributes above. The ID is a string, not an int like RoleID.
		/// </summary>
		[DataMember(Name = "MemberPermissionID")]
		public string MemberPermissionID { get; set; }

		/// <summary>
		/// This object sits beside MemberPermissionID with no attribute. Nothing here keeps the two
		/// in step, so setting one leaves the other unchanged.
		/// </summary>
		public MemberPermission MemberPermission { get; set; }

		[DataMember(Name = "DefaultMemberPermissionID")]
		public string DefaultMemberPermissionID { get; set; }

		public MemberPermission DefaultMemberPermission { get; set; }

	}
}
