// Stand-in for the platform's abstractions library: namespaces the tasks import and use nothing of.
namespace Braroro.Elvovia.TC.Libs.Abstractions.Clock
{
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
}
