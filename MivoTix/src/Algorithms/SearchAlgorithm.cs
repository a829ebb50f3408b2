/*
 * Three selectable byte-search strategies: naive scanning, Knuth-Morris-Pratt and Boyer-Moore.
 */
namespace MivoTix.Algorithms
{
    public enum SearchAlgorithm
    {
        Naive,
        KnuthMorrisPratt,
        BoyerMoore
    };
}
