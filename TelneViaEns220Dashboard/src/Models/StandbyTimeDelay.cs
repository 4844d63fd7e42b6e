/*
 * Interval choices whose integer value equals the number in each name, from 0 to 600000, so
 * (int)StandbyTimeDelay.T_250 is 250.
 */
namespace TelneVia.Ens220Dashboard.Models
{
    public enum StandbyTimeDelay
    {
        T_0 = 0,
        T_10 = 10,
        T_20 = 20,
        T_30 = 30,
        T_50 = 50,
        T_100 = 100,
        T_250 = 250,
        T_500 = 500,
        T_750 = 750,
        T_1000 = 1000,
        T_2000 = 2000,            
        T_5000 = 5000,
        T_10000 = 10000,
        T_60000 = 60000,
        T_600000 = 600000
    }
}
