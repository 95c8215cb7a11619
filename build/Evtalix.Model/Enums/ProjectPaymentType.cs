namespace Evtalix.Model.Enums
{
    /// <summary>
    /// Types of the project payment. 
    /// </summary>
    public enum ProjectPaymentType
    {
        /// <summary> Payment type.</summary>
        Payment = 1,

        /// <summary>Expense type.</summary>
        Expense = 2
    }
}
