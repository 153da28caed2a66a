/*
 * Example: EQFlm as a program that needs a licence calls it. Against the licence stand-in every
 * request is refused, and the example prints the refusal.
 */
using System;
using EQFlex;

namespace EQFlexExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string licensePath = args.Length > 0 ? args[0] : "license.lic";
            var flm = new EQFlm();

            flm.SetLicenseServer(licensePath);
            Console.WriteLine("Licence server kept in the registry: {0}", flm.GetLicenseServer());

            if (!flm.EQInit(licensePath) || !flm.EQCheckout("SiLAServiceRunner", -1))
            {
                Console.WriteLine("Licence refused: error {0}: {1}", flm.ErrorCode, flm.ErrorStr);
                return 1;
            }

            Console.WriteLine("Licence granted.");
            flm.EQCheckin("SiLAServiceRunner");
            return 0;
        }
    }
}
