/*
 * Serves localized text from a fixed in-memory table of Russian strings: a no-moves reshuffle
 * notice and tutorial hints, keyed by identifiers such as learn_eggs_1. Get looks a key up and
 * returns its text, or null when the key is absent.
 */
using System.Collections.Generic;

namespace MeldeFen.Match3.Code.Localization
{
    public class MockLocalizationProvider : ILocalizationProvider
    {
        /// <summary>
        /// Keys are matched with the default ordinal, case-sensitive string comparison; texts that
        /// need two lines carry an embedded \n.
        /// </summary>
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            {"no_moves_reshuffle", "Нет хода.\nПеремешиваем!"},
            {"learn_guns", "Пушки стреляют, если сократить объекты рядом с ними"},
            {"learn_silver_tiles", "Светлые клетки содержат два золота"},
            {"learn_snow_1", "Чтобы убрать снег, сокращай объекты рядом с ним"},
            {"learn_snow_2", "Помоги чернушкам выбраться из снежного завала!"},
            {"learn_chains", "Сокращайте объекты, чтобы разрушить цепочки"},
            {"learn_match3_1", "Соедини три объекта одного цвета, чтобы сократить их"},
            {"learn_match3_2", "Продолжай сокращать, чтобы собрать все золото!"},
            {"learn_bombs_1", "Если соединить 4 и больше объектов, то появится взрывной бонус"},
            {"learn_bombs_2", "Бонус можно взорвать двойным касанием, либо столкнуть в сторону"},
            {"learn_crystal", "Радужный бонус позволяет убрать все объекты одного цвета"},
            {"learn_huge_bomb_1", "Если соединить 7 и больше объектов, то появится ядерный бонус!"},
            {"learn_huge_bomb_2", "Как и другие, его можно взорвать двойным касанием, либо столкнуть в сторону"},
            {"learn_eggs_1", "Я отвлекся всего на минуту, но мои яица куда-то пропали..."},
            {"learn_eggs_2", "Эй, так вот же они! Помоги мне вернуть их!"},
        };

        public string Get(string key)
        {
            string result;
            // TryGetValue leaves result null for an unknown key, so callers receive null rather
            // than an exception and must handle it themselves.
            strings.TryGetValue(key, out result);
            return result;
        }
    }
}
