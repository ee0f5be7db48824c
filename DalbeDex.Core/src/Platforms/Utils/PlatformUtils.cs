// SwTimerModule and ThreadingModule import this namespace; it holds no type.
namespace DalbeDex.Platforms.Utils
{
}
