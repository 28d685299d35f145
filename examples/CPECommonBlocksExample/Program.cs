using System;
using System.Collections.Generic;
using CPE_CommonBlocks.Thermodynamics.NaturalGas;

class Program
{
    static void Main()
    {
        var gas1 = new Dictionary<string, double> { {"CO2",0.006},{"N2",0.003},{"CH4",0.965},{"C2H6",0.018},{"C3H8",0.0045},{"uC4H10",0.001},{"nC4H10",0.001},{"uC5H12",0.0005},{"nC5H12",0.0003},{"C6H14",0.0007} };
        var gas2 = new Dictionary<string, double> { {"CO2",0.005},{"N2",0.031},{"CH4",0.907},{"C2H6",0.045},{"C3H8",0.0084},{"uC4H10",0.001},{"nC4H10",0.0015},{"uC5H12",0.0003},{"nC5H12",0.0004},{"C6H14",0.0004} };
        foreach (var g in new[]{gas1,gas2})
        {
            var ng = new NaturalGas();
            Console.WriteLine(ng.SetGost30319(g, true));
            foreach (double p in new[]{6.0,12.0})
              foreach (double T in new[]{270.0,290.0,330.0})
                Console.WriteLine("{0} {1} z={2:F5} rho={3:F4} k={4:F4}", p, T, ng.z(p,T-273.15), ng.density(p,T-273.15), ng.k_ave(p,p,T-273.15,T-273.15));
            Console.WriteLine("Qrn {0}", ng.Qrn());
        }
    }
}
