/*
 * Converts an integer to kanji numerals by reading its decimal digits from the lowest up and
 * putting each nonzero digit, with its place unit, in front of the result.
 */
namespace TALLENEX.Kanji
{
    public class ChineseNumeral
    {
        public static string toKanjiNumeral(int number)
        {
            string[] units = new string[] { string.Empty, "十", "百", "千" };
            string[] numerics = new string[]
            {
                string.Empty, "一", "二", "三", "四", "五", "六", "七", "八", "九"
            };
            //0の場合
            if (number == 0)
            {
                return "〇";
            }

            //数値

            string answer = string.Empty;

            int i = 0;

            // A negative number skips the loop and returns an empty string.
            while (number > 0)
            {
                // Units cycle through none, 十, 百, 千; a digit 1 with a unit drops 一, and 0 digits
                // add nothing, so 2015 builds 五, then 十五, then 二千十五.
                var unitsIdx = i % 4;

                var numericsIdx = number % 10;

                if (unitsIdx != 0 && numericsIdx == 1)
                {
                    answer = units[unitsIdx] + answer;
                }
                else if(numericsIdx != 0)
                {
                    answer = numerics[numericsIdx] + units[unitsIdx] + answer;
                }
                i++;
                number = number / 10;
            }
            return answer;
        }
    }
}
