/*
 * Pairs a slot index with a flex value and an optional support card type.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Deck;

public record DeckSlotFlexChange(int SlotIndex, DeckSlotFlex Flex, SupportCardType? FlexType);
