/*
 * Job codes 100 to 102 and gender codes 200 and 201, as integer constants.
 */
namespace InterMsg
{
    public class Ghost
    {
        public const int FIGHTER = 100;
        public const int MAGICOR = 101;
        public const int CLERGY = 102;
        public const int MALE = 200;
        public const int FEMALE = 201;
    }
}
