namespace Core.ITS
{
}

namespace Belsavel.StaticData.Constants
{
}

namespace Belsavel.Unity.Utils
{
}

namespace Belsavel.Unity.Messages
{
}

namespace Belsavel.Unity.Extensions
{
}

namespace Belsavel.Puzzle.Animation
{
}

namespace Belsavel.Puzzle.Mechanics
{
}

namespace Belsavel.Core.Animations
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

namespace Belsavel.Utility
{
}

namespace Belsavel.Event
{
}

namespace Belsavel.Core.Protobuf.DynamicVariant
{
}

namespace Belsavel.StormLib
{
}

namespace Belsavel.Core.ExtensionMethods
{
}

namespace Belsavel.BackendServices
{
}

namespace Belsavel.Networking
{
}

namespace Belsavel.Core.Context
{
}

namespace Belsavel.Core.Coroutines
{
}

namespace Belsavel.Core.Threading
{
}

namespace Belsavel.Core.Input
{
}

namespace Belsavel.FFW
{
}

namespace Belsavel.PlatformBilling
{
}

namespace Belsavel.Slots
{
}
