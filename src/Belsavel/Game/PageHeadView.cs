namespace Belsavel.Game
{
    // The head of a page, at its bottom: leads back to the previous page
    public class PageHeadView : PageEndView
    {
    }
}
