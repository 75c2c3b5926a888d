// Stand-in for the CAO engine's event interface (CAOPROVLib), which no registry serves:
// the controller names it in [ComSourceInterfaces]; the stand-in engine raises no events.
namespace CAOPROVLib
{
    public interface _ICaoProvControllerEvents
    {
    }
}
