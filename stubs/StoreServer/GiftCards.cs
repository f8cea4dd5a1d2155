// Stand-in for the store's REST server: gift cards. A card's balance is the sum of its transactions (Reload +,
// Redeem/Sale -); a redeem beyond the balance or on an unknown card is refused. The store's own cards are under
// GiftCards; the centralized gift-card system (PrinozoGiftCard.PrinozoGiftCardService, which has no server of its
// own here) has a separate book under CentralGiftCards, signed in with its own account (AppSettings
// CentralizedGiftCardSystemUserName/Password) as Basic auth:
//   GET  CentralGiftCards/authenticate        -> true
//   GET  CentralGiftCards/{number}            -> GiftCard {CardNumber, ActivationTime, LastUseTime, TransCount, Balance, Transactions}
//   POST CentralGiftCards                     GiftCard with Transactions -> 201 + GiftCard
//   POST CentralGiftCards/transactions        GiftCardTran -> 201 + GiftCard (400 + text when refused)
//   GET  CentralGiftCards/templates           -> [] (eCard designs: this stand-in has none; no wallet links either)
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        internal static void MapGiftCards(WebApplication app, Store s)
        {
            app.MapGet("/api/GiftCards", () => { lock (s.Gate) return Reply.Json(s.GiftCards.Values.OrderBy(c => c.CardNumber).ToList()); });

            app.MapGet("/api/GiftCards/{number}", (string number) => { lock (s.Gate) return Card(s.GiftCards, number); });

            // Activate / reload / redeem: all transactions of the request or none; success text contains "complete".
            app.MapPost("/api/GiftCards", async (HttpRequest r) =>
            {
                var cards = await Reply.Body<List<GiftCard>>(r);
                lock (s.Gate)
                {
                    var trans = cards.SelectMany(c => c.Transactions.Select(t => { t.CardNumber ??= c.CardNumber; return t; })).ToList();
                    var refused = Refusal(s.GiftCards, trans);
                    if (refused != null)
                        return Reply.Text(refused, 400);
                    trans.ForEach(t => ApplyGiftCard(s.GiftCards, t));
                    return Reply.Text($"Gift card transaction complete: {string.Join(", ", trans.Select(t => $"#{t.CardNumber} balance {Reply.Money(s.GiftCards[t.CardNumber].CurrentBalance)}").Distinct())}", 201);
                }
            });

            app.MapGet("/api/CentralGiftCards/authenticate", () => Reply.Json(true));

            app.MapGet("/api/CentralGiftCards/templates", () => Reply.Json(new List<object>()));

            app.MapGet("/api/CentralGiftCards/{number}", (string number) => { lock (s.Gate) return Card(s.CentralGiftCards, number); });

            app.MapPost("/api/CentralGiftCards", async (HttpRequest r) =>
            {
                var card = await Reply.Body<GiftCard>(r);
                lock (s.Gate)
                {
                    card.Transactions.ForEach(t => t.CardNumber ??= card.CardNumber);
                    var refused = Refusal(s.CentralGiftCards, card.Transactions);
                    if (refused != null)
                        return Reply.Text(refused, 400);
                    card.Transactions.ForEach(t => ApplyGiftCard(s.CentralGiftCards, t));
                    return s.CentralGiftCards.TryGetValue(card.CardNumber ?? "", out var c) ? Reply.Json(c, 201) : Reply.Text("No transaction", 400);
                }
            });

            app.MapPost("/api/CentralGiftCards/transactions", async (HttpRequest r) =>
            {
                var t = await Reply.Body<GiftCardTran>(r);
                lock (s.Gate)
                {
                    var refused = Refusal(s.CentralGiftCards, new List<GiftCardTran> { t });
                    return refused != null ? Reply.Text(refused, 400) : Reply.Json(ApplyGiftCard(s.CentralGiftCards, t), 201);
                }
            });
        }

        static IResult Card(Dictionary<string, GiftCard> book, string number) =>
            book.TryGetValue(number, out var c) ? Reply.Json(c) : Reply.Text($"Gift card {number} not found", 404);

        /// <summary>Why the transactions cannot all be applied, or null.</summary>
        static string Refusal(Dictionary<string, GiftCard> book, List<GiftCardTran> trans)
        {
            foreach (var g in trans.GroupBy(t => t.CardNumber ?? ""))
            {
                if (g.Key.Length == 0)
                    return "Gift card number missing";
                var balance = book.TryGetValue(g.Key, out var c) ? c.CurrentBalance : 0;
                if (g.Any(t => t.Amount < 0) && c == null)
                    return $"Gift card {g.Key} not found";
                if (balance + g.Sum(t => t.Amount) < 0)
                    return $"Insufficient balance on gift card {g.Key}: {Reply.Money(balance)}";
            }
            return null;
        }

        /// <summary>Records the transaction; a first positive one activates the card.</summary>
        public static GiftCard ApplyGiftCard(Dictionary<string, GiftCard> book, GiftCardTran t)
        {
            t.Time = t.Time == default ? DateTime.Now : t.Time;
            if (!book.TryGetValue(t.CardNumber, out var card))
                book[t.CardNumber] = card = new GiftCard { CardNumber = t.CardNumber, ActivationTime = t.Time };
            card.Transactions.Add(t);
            card.LastUseTime = t.Time;
            return card;
        }
    }
}
