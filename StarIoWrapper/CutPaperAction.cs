/*
 * Cut actions for AppendCutPaper: full or partial, with or without feed.
 */
namespace StarIoWrapper {
    public enum CutPaperAction { FullCut, PartialCut, FullCutWithFeed, PartialCutWithFeed }
}
