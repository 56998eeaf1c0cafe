using System;
using DateExtractor;

// Reads a text from standard input and prints the date found, then each of the top hits.
var finder = new DateFinder(DateTime.Today.Year);
finder.RemovalExpressions.Add(DateFinder.EmailHeaderRegex);
finder.RemovalExpressions.Add(DateFinder.BannerRegex);
finder.LoadText(Console.In.ReadToEnd());

Console.WriteLine(finder.Execute().ToString("yyyy-MM-dd HH:mm"));
foreach (var hit in finder.TopHits)
    Console.WriteLine(hit.ToString("yyyy-MM-dd HH:mm"));
