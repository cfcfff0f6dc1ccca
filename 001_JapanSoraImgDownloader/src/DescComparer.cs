namespace JapanSoraImgDownloader
{
    using System.Collections.Generic;

    /// <summary>降順に使う</summary>
    /// <typeparam name="T">型</typeparam>
    internal class DescComparer<T> : IComparer<T>
    {
        /// <summary>比較をして、降順の並びを返す</summary>
        /// <param name="x">キー１</param>
        /// <param name="y">キー２</param>
        /// <returns>降順</returns>
        public int Compare(T x, T y)
        {
            // Swapping x and y reverses the default order, so a sort using this comparer comes out
            // descending.
            return Comparer<T>.Default.Compare(y, x);
        }
    }
}
