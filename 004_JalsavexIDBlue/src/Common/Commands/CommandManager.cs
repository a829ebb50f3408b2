using System;
using Jalsavex.IDBlue.Lowlevel;
using System.Collections;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Main factory class instantiating commands
    /// </summary>
    class CommandManager
    {
        /// <summary>
        /// Only the commands listed here can be generated; each must report a different Command
        /// value.
        /// </summary>
        private BaseCommand[] cmdList = {
                                     new ScanTagID(),
                                     new ReadBlock(),
                                     new ReadBlocks(),
                                     new GetProperty(),
                                     new SetProperty(),
                                     new SaveDefaults(),
                                     new RestoreDefaults(),
                                     new SimulateButtonPress(),
                                     new SetScanning(),
                                     new Beep()
                                     };
        private Hashtable ht;

        /// <summary>
        /// Default CommandManager
        /// </summary>
        public CommandManager()
        {
            // Hashtable.Add throws on a duplicate key, so two handlers with the same Command value
            // make the constructor fail.
            ht = new Hashtable();
            // Extract signature (Command type) from commands we know
            foreach (BaseCommand cmd in cmdList)
            {
                ht.Add(cmd.Command, cmd);
            }
        }

        /// <summary>
        /// Retrieves a command handler based on genereted command type.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseCommand GetCommandHandler(Definitions.CMD cmd)
        {
            // An unknown command returns null here, whereas GenerateCommand throws for the same
            // input.
            if (ht.ContainsKey(cmd))
            {
                return (ht[cmd] as BaseCommand);
            }
            return null;
        }

        /// <summary>
        /// Generate an actual low level command to be used in an idblue device from a command type and parameters
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="vals"></param>
        /// <returns></returns>
        public Command GenerateCommand(Definitions.CMD cmd, params object[] vals)
        {
            // Grab the wanted command from the hash
            if (ht.ContainsKey(cmd))
            {
                Command rl = new Command();
                // The registered handler instances are shared, so every generated request goes
                // through the same object.
                rl.Data = (ht[cmd] as BaseCommand).GenerateRequest(vals);
                return rl;
            }
            else
            {
                throw new ArgumentException("Command " + cmd.ToString() + " not implemented");
            }
        }
    }
}
