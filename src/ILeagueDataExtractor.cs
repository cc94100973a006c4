/*
 * The calls that Program and the tests use to read leagues, game frames and game-date bounds; in
 * the tests, Cleanup deletes the extractor's temp workspace.
 */
using System;
using System.Collections.Generic;

namespace Simpler.Tenpin.Integration.League
{
    public interface ILeagueDataExtractor
    {
        List<LeagueDetail> ListLeagues();
        List<LeagueDetail> ListLeagues(DateTime minStartDate);
        LeagueDetail GetLeague(object identifier);
        List<LeagueDetail> FetchGameData(DateTime from, DateTime to);
        DateTime FindLatestGame();
        DateTime FindEarliestGame();
        void Cleanup();
    }
}
