/*
 * Checks that Die.GetChatMsg words its chat line by the current JLang.locale, for both the
 * attacked and fall cases, and resets the locale to English for later tests.
 */
using Xunit;


public class DieTests
{
    [Fact]
    public void ChatMessageFollowsTheLocale()
    {
        JLang.locale = Locale.Eng;
        Assert.Equal("Orc punished Ann.", Die.GetChatMsg(Die.Type.OnAttacked, "Ann", "Orc"));
        Assert.Equal("Ann falled.", Die.GetChatMsg(Die.Type.Fall, "Ann"));
        JLang.locale = Locale.Kor;
        Assert.Equal("Orc이 Ann을 처치했습니다.", Die.GetChatMsg(Die.Type.OnAttacked, "Ann", "Orc"));
        Assert.Equal("Ann가 낙사했습니다.", Die.GetChatMsg(Die.Type.Fall, "Ann"));
        JLang.locale = Locale.Eng;
    }
}
