// Does the CAO engine's part, and no more: creates the provider's controller, connects with the option
// string given first, lists its variables, runs each further argument as one step and disconnects.
// @NAME=VALUE writes a variable, @NAME reads it, anything else is executed as a controller command.
using System;
using System.Linq;

namespace CaoProv.DORVATIX.VISACOM.Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            CaoManagedProvController controller = new CaoManagedProvController();
            try
            {
                controller.Connect("", (args.Length > 0) ? args[0] : "");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            Console.WriteLine(string.Join(", ", (string[])controller.get_VariableNames("")));

            foreach (string step in args.Skip(1))
            {
                try
                {
                    RunStep(controller, step);
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0}: {1}", step, e.Message);
                }
            }
            controller.Disconnect();
            return 0;
        }

        private static void RunStep(CaoManagedProvController controller, string step)
        {
            if (!step.StartsWith("@"))
            {
                controller.Execute(step, null);
                return;
            }
            int equals = step.IndexOf('=');
            if (equals >= 0)
            {
                controller.AddVariable(step.Substring(0, equals), "").Value = step.Substring(equals + 1);
                return;
            }
            object value = controller.AddVariable(step, "").Value;
            Array items = value as Array;
            Console.WriteLine("{0} = {1}", step, (items != null) ? string.Join(",", items.Cast<object>()) : value);
        }
    }
}
