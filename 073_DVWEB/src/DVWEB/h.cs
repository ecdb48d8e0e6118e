namespace DVWEB
{
    /// <summary>
    /// A link of the pages' navigation bar (NavBarControl binds Text, URL and target): its text, its
    /// address and the frame it opens in.
    /// </summary>
    public class h<TText, TUrl, TTarget>
    {
        public h(TText text, TUrl url, TTarget target)
        {
            Text = text;
            URL = url;
            this.target = target;
        }

        public TText Text { get; private set; }
        public TUrl URL { get; private set; }
        public TTarget target { get; private set; }
    }
}
