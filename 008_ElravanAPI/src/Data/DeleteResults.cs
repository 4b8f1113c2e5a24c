namespace Elravan.API.Data
{
    /// <summary>
    /// Result of a delete. SetInactive is reported when a record was deactivated rather than
    /// removed.
    /// </summary>
    public enum DeleteResults
    {
        // No known cause
        NotSet = 0,

        // Success
        Success = 1,

        NotFound = 2,

        SetInactive = 3
    }
}
