/*
 * Defines byte key constants, one per named data field, and a table that maps six investment item
 * ids to six of those keys. Every key must fit in a byte (0 to 255), and most values run in
 * sequence from 1.
 */
using System.Collections.Generic;
using Types;

namespace Network
{
    public class DataIndex
    {
        public const byte Success = 1;
        public const byte JobId = 2;
        public const byte OriginBuilding = 3;
        public const byte TargetBuilding = 4;
        public const byte TimeCost = 5;
        public const byte ItemId = 6;
        public const byte CashCost = 7;
        public const byte Education = 8;
        public const byte EducationLevel = 9;
        public const byte Cancelled = 10;
        public const byte Cash = 11;
        public const byte Interest = 12;
        /// <summary>
        /// PorkButts through Stock (13 to 18) are the keys the Stocks table below hands out, one
        /// per investment item.
        /// </summary>
        public const byte PorkButts = 13;
        public const byte Silver = 14;
        public const byte Gold = 15;
        public const byte Bonds = 16;
        public const byte Bytecoin = 17;
        public const byte Stock = 18;
        public const byte HealthEffect = 20;
        public const byte HappinessEffect = 21;
        public const byte Effect = 22;
        public const byte Index = 23;
        public const byte PlayerInfo = 24;
        public const byte CrimeDuration = 25;
        public const byte OriginPlayer = 26;
        public const byte TargetPlayer = 27;
        public const byte Type = 28;
        public const byte Number = 29;
        public const byte HasOutOfSync = 29;
        public const byte InteractionData = 30;
        public const byte AffectedBuilding = 31;
        public const byte PetSeed = 32;
        public const byte Mission1 = 33;
        public const byte Mission2 = 34;
        public const byte Mission3 = 35;
        public const byte HexList = 36;
        public const byte WeekData = 37;
        /// <summary>
        /// Unlike the other keys this is a static field and not a const, so it is not a
        /// compile-time constant and cannot appear as a switch case label.
        /// </summary>
        public static byte RealtimeClockPosition = 38;
        /// <summary>
        /// The key of each stock's price series, by the stock's item id.
        /// </summary>
        public static readonly Dictionary<int, byte> Stocks = new Dictionary<int, byte>
        {
            { ItemIds.InvestmentBonds, Bonds }, { ItemIds.InvestmentByteCoin, Bytecoin }, { ItemIds.InvestmentGold, Gold }, { ItemIds.InvestmentPorkButts, PorkButts }, { ItemIds.InvestmentSilver, Silver }, { ItemIds.InvestmentStock, Stock }
        };
    }
}
