// LaunchManager has `using GalneTor.DataBase;` and uses nothing from it: the namespace only has to exist.
namespace GalneTor.DataBase
{
}
