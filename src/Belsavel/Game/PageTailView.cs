namespace Belsavel.Game
{
    // The tail of a page, at its top: leads on to the next page
    public class PageTailView : PageEndView
    {
    }
}
