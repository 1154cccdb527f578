namespace Belsavel.CellBoard.Tiki
{
}

namespace Belsavel.Questing
{
}

namespace Belsavel.UI.Tooltips
{
}

namespace Belsavel.AI
{
}
