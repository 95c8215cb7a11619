namespace Evtalix.Model
{
    /// <summary>
    /// Defines valid potential task priorities
    /// </summary>
    public enum Priorities
    {
        /// <summary>   Default where no priority is set, this is an unset value. </summary>	
        Default,

        /// <summary>   Low priority. </summary>           
        Low,

        /// <summary>   Normal priority.  </summary>   
        Normal,

        /// <summary>  High priority. </summary>
        High
    }
}
