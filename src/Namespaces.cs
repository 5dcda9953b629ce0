// Namespaces of the game's own code that files name in `using` but that hold nothing the scripts use.
namespace GameDatabase
{
}

namespace GameDatabase.Model
{
}

namespace InternetClasses
{
}

namespace InternetStructs
{
}

namespace Loot
{
}

namespace Assets.Scripts.UI.MessageBox
{
}
