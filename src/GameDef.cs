/*
 * Shared game-wide definitions: a pack id, a GM-edition switch, an ad string, login and platform
 * user records, and enums for sex, analytics events and platform types.
 */
using System;

public static class GameDef
{
    public const int packId = 1;

    public static bool setup_gm_edition;

    public static string gameAD = string.Empty;

    public class UserInfo
    {
        /// <summary>
        /// Bit flags marking which UserInfo fields are set. Each member is a distinct power of two,
        /// and emFlag_All, 31, is the sum 1+2+4+8+16 of all five; no other combination has its own
        /// name.
        /// </summary>
        [Flags]
        public enum emFlag : int
        {
            emFlag_Null = 0,
            emFlag_Account = 1,
            emFlag_Password = 2,
            emFlag_ServerName = 4,
            emFlag_AccId = 8,
            emFlag_Cookie = 16,
            emFlag_All = 31,
        }

        public int accId;
        public int cookie;
        public emFlag flag;
        public string account = string.Empty;
        public string userPsw = string.Empty;
        public string serverName = string.Empty;

        /// <summary>
        /// Sets only the cookie. Account, password and server name start as empty strings, and flag
        /// starts at emFlag_Null.
        /// </summary>
        public UserInfo(int cookie)
        {
            this.cookie = cookie;
        }
    }

    public class PlatformInfo
    {
        public string platformId = string.Empty;
        public string platformUser = string.Empty;
        public string accessToken = string.Empty;
    }

    public enum EM_Sex : int
    {
        EM_Sex_Female = 0,
        EM_Sex_Male = 1,
    }

    public enum emAnalyticsEvent : int
    {
        loginGame = 1,
        guideNewbies = 2,
        passStage = 3,
        acceptStarReward = 4,
        DoneQuest = 5,
        DonePVP = 6,
        DonePVE = 7,
        DoneDailyActivity = 8,
        DoneLotteryWithGold = 9,
        LevelUp = 10,
        HelpVar = 11,
    }

    public enum emPlatformType : int
    {
        emPlatformType_GF = 0,
        emPlatformType_UC = 1,
    }
}
