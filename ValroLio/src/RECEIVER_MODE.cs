/*
 * Receiver mode values; LAST_VAL (3) follows ECHO, THRU and BOTH.
 */
namespace ValroLio
{
    public enum RECEIVER_MODE
{
  	ECHO		= 0,
		THRU		= 1,
		BOTH		= 2,
		LAST_VAL	= 3
	} // end RECEIVER_MODE
}
