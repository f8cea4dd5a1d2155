namespace BrineRex.DtoModels
{
    /// <summary>
    /// Outcome of asking a supervisor's pass code for a one-off approval.
    /// </summary>
    public enum RoleControlEnums
    {
        NA,
        Unknown,
        Approved,
        Unapproved
    }
}
