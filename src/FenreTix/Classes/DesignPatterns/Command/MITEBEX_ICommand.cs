using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Command
{
    /// <summary>
    /// A command that turns a parameter into an output on behalf of an identity
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ICommand<ParamType, OutputType, IdentityType>
    {
        OutputType Execute(ParamType item, IdentityType identity);
    }
}
