namespace JapanSoraImgDownloader
{
    /// <summary>土佐湾のイメージ１グループ分</summary>
    internal abstract class SImageGroup0
    {
    }
}
