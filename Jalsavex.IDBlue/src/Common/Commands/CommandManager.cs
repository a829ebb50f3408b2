using System;
using System.Collections;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Commands;
namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Offers command-object generation functionality.
    /// It creates a Hashtable internally containing all commands (the size of this
    /// list is determined by the implementation) and can process the supported
    /// operations.
    /// 
    /// It is the job of this class to accept user requests and generate Device-Specific
    /// command objects that the Device driver can execute (despite the ~general~ reference
    /// in its name).
    /// 
    /// For more information on the internals of an exemplary Device command, 
    /// please see: Jalsavex.IDBlue.Common.Commands.Beep
    /// </summary>
    internal class CommandManager
    {
        /// <summary>
        /// Maps each command's Definitions.CMD to one shared handler instance, so handlers are
        /// reused across requests.
        /// </summary>
        private Hashtable ht;
        private BaseCommand[] cmdList =
            {
                new ScanTagID(),
                new ReadBlock(),
                new ReadBlocks(),
                new GetProperty(),
                new SetProperty(),
                new SaveDefaults(),
                new RestoreDefaults(), 
                new SimulateButtonPress(),
                new SetScanning(),
                new Beep(),
            };

        /// <summary>
        /// Constructor: instantiate all vendor-specific commands and
        /// cache them into the internal hashtable for later retrieval
        /// and invocation.
        /// </summary>
        public CommandManager()
        {
            ht = new Hashtable();
            // Hashtable.Add throws on a duplicate key, so two handlers reporting the same Command
            // would fail construction.
            foreach (BaseCommand bc in cmdList)
                ht.Add(bc.Command, bc);
        }

        /// <summary>
        /// Returns null for an unregistered command, unlike GenerateCommand, which throws.
        /// </summary>
        public BaseCommand GetCommandHandler(Definitions.CMD cmd)
        {
            if (ht.ContainsKey(cmd))
                return ht[cmd] as BaseCommand;
            return null;
        }

        /// <summary>
        /// Public interface to the class that allows the user to request
        /// a command object to dispatch to the IDBlue driver without exposing
        /// how the command objects are generated.
        /// </summary>
        /// <param name="cmd">The Definitions.CMD command that the user would like to generate</param>
        /// <param name="vals">Array of params that the specific command requires (vendor-specific)</param>
        /// <returns>Vendor-specific IDBlue.Command</returns>
        public Command GenerateCommand(Definitions.CMD cmd, params object[] vals)
        {
            // SetConnectedOpMode is not in cmdList, so the command it reports is handled here by
            // SetProperty's registration, not by it.
            if (ht.ContainsKey(cmd))
            {
                Command command = new Command();
                // The vals array is passed through unchecked; its required shape depends on the
                // handler.
                command.Data = (ht[cmd] as BaseCommand).GenerateRequest(vals);
                return command;
            }
            else throw new ArgumentException("Command " + cmd.ToString() + " not implemented");
        }
    }
}
