/// <summary>
/// An item kept in AssetUIPage.PageAssetTable.
/// </summary>
public interface IImportedAssetInfo
{
}
