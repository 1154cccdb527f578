// Namespaces that first-commit files name in a using directive but take no type from.
namespace Belsavel.AI
{
}

namespace Belsavel.BackendServices
{
}

namespace Belsavel.Boosts
{
}

namespace Belsavel.CellBoard.Tiki
{
}

namespace Belsavel.Core.Animations
{
}

namespace Belsavel.Core.Cloud
{
}

namespace Belsavel.Core.Context
{
}

namespace Belsavel.Core.Coroutines
{
}

namespace Belsavel.Core.ExtensionMethods
{
}

namespace Belsavel.Core.Input
{
}

namespace Belsavel.Core.Protobuf.DynamicVariant
{
}

namespace Belsavel.Core.Threading
{
}

namespace Belsavel.Economy
{
}

namespace Belsavel.Event
{
}

namespace Belsavel.FFW
{
}

namespace Belsavel.Game.Anim
{
}

namespace Belsavel.Game.HUD
{
}

namespace Belsavel.Game.StaticData.DTO
{
}

namespace Belsavel.Networking
{
}

namespace Belsavel.PlatformBilling
{
}

namespace Belsavel.Puzzle.Animation
{
}

namespace Belsavel.Puzzle.Mechanics
{
}

namespace Belsavel.Questing
{
}

namespace Belsavel.Slots
{
}

namespace Belsavel.StaticData.Constants
{
}

namespace Belsavel.StormLib
{
}

namespace Belsavel.UI.Tooltips
{
}

namespace Belsavel.Unity.Extensions
{
}

namespace Belsavel.Unity.Messages
{
}

namespace Belsavel.Unity.Utils
{
}

namespace Belsavel.Utility
{
}

namespace Core.ITS
{
}
