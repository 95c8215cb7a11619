namespace Redmine.Net.Api
{
    /// <summary>
    /// Internal list of the request kinds the client distinguishes.
    /// </summary>
    internal enum RedmineMethod
    {
        DeleteObject,
        UpdateObject,
        CreateObject,
        GetObject,
        GetObjectList,
        DeleteUserFromGroup,
        AddUserToGroup,
        UploadData,
        GetCurrentUser,
        GetWikiPage,
        GetAllWikis,
        CreateWiki,
        UpdateWiki,
        DeleteWiki
    }
}
