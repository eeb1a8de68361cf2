using System;
using System.Collections.Generic;
using System.Linq;
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;
using Match3.Mechanics.Runes;

namespace Match3.Mechanics.Mechanics {
    /// <summary>
    /// Игровая механика
    /// </summary>
    public sealed class Mechanics {
        /// <summary>
        /// Поле
        /// </summary>
        internal Field.Field Field { get; private set; }

        /// <summary>
        /// Информация о передвижении
        /// </summary>
        public sealed class MoveInfo {
            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="type">Тип хода</param>
            /// <param name="from">Точка, из которой производится перемещение</param>
            /// <param name="to">Пункт назначения</param>
            internal MoveInfo(MoveType type, Cell from, Cell to) {
                Type = type;
                From = from;
                To = to;
            }

            /// <summary>
            /// Тип хода
            /// </summary>
            public MoveType Type { get; private set; }
            /// <summary>
            /// Точка, из которой производится перемещение
            /// </summary>
            public Cell From { get; private set; }
            /// <summary>
            /// Пункт назначения
            /// </summary>
            public Cell To { get; private set; }
        }

        /// <summary>
        /// Тип хода
        /// (совпадает с <see cref="CombinationType"/>)
        /// </summary>
        public enum MoveType {
            /// <summary>
            /// Ход невалиден
            /// </summary>
            Invalid = 0,
            /// <summary>
            /// Совпадение из 3х камней подряд по горизонтали или вертикали
            /// </summary>
            Line3 = 3,
            /// <summary>
            /// Совпадение из 4х камней подряд по горизонтали или вертикали
            /// </summary>
            BonusLine = 4,
            /// <summary>
            /// Совпадение в виде креста или квадратика 3х3
            /// </summary>
            BonusBomb = 5,
            /// <summary>
            /// Совпадение из 5 камней подряд по горизонтали или вертикали
            /// </summary>
            BonusSuper = 10,
            /// <summary>
            /// Двойной супер
            /// </summary>
            ActivateSuper = 20,
            /// <summary>
            /// Смешивание камней
            /// </summary>
            MixRunes = 21
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="field">
        /// Игровое поле
        /// </param>
        internal Mechanics(Field.Field field) {
            Field = field;
        }

        /// <summary>
        /// Производит передвижение камня из одной яцейки в другую
        /// </summary>
        /// <param name="from">Из этой ячейки</param>
        /// <param name="to">В эту ячейку</param>
        /// <returns>Информация о ходе</returns>
        public MoveInfo Move(Cell from, Cell to) {
            // A null source is rejected without an UnSelect event, since there is no selected
            // stone to release.
            if (null == from) {
                return new MoveInfo(MoveType.Invalid, null, to);
            }

            // A missing target or a move the source cell refuses ends the turn invalid and
            // deselects the source; the field is left untouched.
            if (null == to || !from.IsCanMoveTo(to)) {
                Field.Events.Send(Events.Rune.Type.UnSelect, from, null);
                return new MoveInfo(MoveType.Invalid, from, to);
            }

            // Mixing two non-empty stones is tried before any swap, so a valid mixture never moves
            // stones and goes straight to cascading.
            if (TryMixRunes(from, to)) {
                Avalanche();
                return new MoveInfo(MoveType.MixRunes, from, to);
            }

            // The swap happens before analysis, because both super activation and combination
            // detection read the stones in their new cells.
            Field.Events.Send(Events.Rune.Type.Move, from, to);
            Field.SwapRunes(from, to);

            // Cells are passed as (to, from), so the stone that arrived at the target is checked
            // first for the super/coloured pair.
            if (TryActivateSuper(to, from)) {
                Avalanche();
                return new MoveInfo(MoveType.ActivateSuper, from, to);
            }

            // The target cell goes first as centre A; when both cells belong to a matched
            // combination, it gets priority as the handmade centre.
            CombinationType type = TryDetectCombinations(to, from);
            if (type != CombinationType.Invalid) {
                Avalanche();
                return new MoveInfo((MoveType)type, from, to);
            }

            // No match resulted, so the same swap is repeated to put both stones back, and the
            // move is reported invalid.
            Field.Events.Send(Events.Rune.Type.Move, from, to);
            Field.SwapRunes(from, to);

            return new MoveInfo(MoveType.Invalid, from, to);
        }

        /// <summary>
        /// Производит анализ поля на наличие горизонтальных, вертикальных комбинаций и комбинаций в виде косых,
        /// уголков или букватю
        /// </summary>
        /// <param name="combinations">Совпадения</param>
        /// <param name="sentencedCells">Ячейки которые нужно зачистить</param>
        /// <returns>true если анализ что-то выявил и false в противном случае</returns>
        public bool Detect(out List<Combination> combinations, out List<Cell> sentencedCells) {
            // Both out lists are always created, even when nothing is found, so callers may read
            // them without a null check.
            DetectMatches(out combinations, out sentencedCells);
            return combinations.Count > 0;
        }

        /// <summary>
        /// Производит зачистку полученных ранее совпадений
        /// </summary>
        /// <param name="combinations">Совпадения</param>
        /// <param name="sentencedCells">Ячейки которые нужно зачистить</param>
        public void Destroy(List<Combination> combinations, List<Cell> sentencedCells) {
            // Nothing is destroyed when there are no combinations, even if sentencedCells is not
            // empty.
            if (null == combinations || combinations.Count < 1) {
                return;
            }

            // Пометить камни, которые будут уничтожены
            combinations.ForEach(combo => combo.Mark());
            // Активировать бонусы, пометить камни, которые будут пачкой уничтожены.
            combinations.ForEach(combo => combo.Destroy());
            // Активировать бонусы рядом с камнями к удалению
            if (null != sentencedCells) {
                // Cells still in the sentenced set after detection go to the field as a group,
                // after the combination stones are marked and destroyed.
                Field.Destroy(sentencedCells);
            }

            // Создать бонусы
            List<Rune> spawnedRunes = new List<Rune>();
            // Bonus stones are spawned only after every combination is destroyed, so new stones
            // are never caught by the blasts of this pass.
            combinations.ForEach(combo => spawnedRunes.AddRange(combo.SpawnRunes()));

            // Пометить новые камни
            spawnedRunes.ForEach(rune => rune.IsMarked = true);

            // Активировать новые бонусы, пометить камни, которые будут пачкой уничтожены, затем уничтожить новые бонусы.
            spawnedRunes.ForEach(rune => {
                // The mark is dropped right before Destroy, so each bonus is already destroyed or
                // marked while the others in this batch go off.
                rune.IsMarked = false;
                rune.Destroy();
            });
        }

        /// <summary>
        /// Создать конструктор сходов
        /// </summary>
        public void Avalanche() {
            // The cascade repeats while the refilled board yields matches; a null centre means any
            // match found here is not counted as a player move.
            Field.Avalanche();
            if (CombinationType.Invalid != TryDetectCombinations(null, null)) {
                Avalanche();
            }
            else {
                // A shuffle happens only once the board has settled with no matches and no
                // possible move remains.
                if (!Field.CheckForMovementPossibility()) {
                    Field.Shuffle();
                }
            }
        }

        #region Private

        /// <summary>
        /// Установить содержимое wild
        /// </summary>
        /// <param name="cell">ячейка</param>
        /// <param name="class">содержимое (None всегда трактуется как All)</param>
        private void SetWildClass(Cell cell, HeroClass @class) {
            // Only wild stones take a class; null or non-wild cells are ignored, so callers may
            // pass the cells from a move as they are.
            if (null == cell || !cell.IsWild) {
                return;
            }
            cell.RuneAs<RuneWild>().Class = @class;
        }

        /// <summary>
        /// Попытаться смешать камни
        /// </summary>
        /// <param name="from">камень 1</param>
        /// <param name="to">камень 2</param>
        /// <returns>true если камни смешались</returns>
        private bool TryMixRunes(Cell from, Cell to) {
            // An empty cell on either side means no mixture is built, and the move then falls
            // through to a normal swap.
            return !from.IsEmpty &&
                    !to.IsEmpty &&
                    new RuneMixture(from.Rune, to.Rune, Field).IsValid;
        }

        /// <summary>
        /// Анализирует ячейки, пересекает их на возможность активации между ними супер-бонуса
        /// </summary>
        /// <param name="center">Ячейка с камнем, от которого требуется провести поиск совпадений</param>
        /// <param name="second">Ячейка со вторым камнем ячейка для активации</param>
        /// <returns>true если активация произошла</returns>
        private bool TryActivateSuper(Cell center, Cell second) {
            // Either cell may hold the super; if both are supers, the other stone can still match
            // as RuneColored when supers derive from it.
            RuneSuper super = center.RuneAs<RuneSuper>() ?? second.RuneAs<RuneSuper>();
            RuneColored colored = center.RuneAs<RuneColored>() ?? second.RuneAs<RuneColored>();

            if (null == super || null == colored) {
                return false;
            }
            // An activated super ends the move, so the normal combination search is skipped for
            // this swap.
            super.ActivateWith(colored, true, false);
            return true;
        }

        /// <summary>
        /// Анализирует ячейки, пересекает их на возможность составления совпадения
        /// </summary>
        /// <param name="centerA">Ячейка с камнем, от которого требуется провести поиск совпадений</param>
        /// <param name="centerB">Вторая ячейка с камнем, от которого требуется провести поиск совпадений</param>
        /// <returns>Численный тип комбинации <see cref="CombinationType"/></returns>
        private CombinationType TryDetectCombinations(Cell centerA, Cell centerB) {
            // The swapped wild stones are treated as every colour during detection so they can
            // join any line next to them.
            SetWildClass(centerA, HeroClass.All);
            SetWildClass(centerB, HeroClass.All);

            List<Combination> combinations;
            List<Cell> sentencedCells;
            if (!Detect(out combinations, out sentencedCells)) {
                // Both wild stones are reset to None before returning, whether or not a match was
                // found, so the temporary All never stays on the board.
                SetWildClass(centerA, HeroClass.None);
                SetWildClass(centerB, HeroClass.None);
                return CombinationType.Invalid;
            }

            // Line3 is the lowest result; a larger type is reported only from a combination that
            // contains a swapped cell.
            CombinationType type = CombinationType.Line3;

            SetWildClass(centerA, HeroClass.None);
            SetWildClass(centerB, HeroClass.None);

            // During a cascade both centres are null, so handmade centres are skipped and the
            // result stays Line3.
            if (null != centerA || null != centerB) {
                foreach (var combo in combinations) {
                    combo.SetHandmadeCenter(centerA, centerB);
                    if (combo.Handmade && combo.Type > type) {
                        type = combo.Type;
                    }
                }
            }

            // Matches are destroyed as part of detection, so a non-Invalid result means the board
            // has already changed.
            Destroy(combinations, sentencedCells);
            return type;
        }

        /// <summary>
        /// Возвращает все ячейки, камни в которых можно использовать в анализе горизонтальных и вертикальных совпадений
        /// </summary>
        /// <returns>Ячейки</returns>
        private HashSet<Cell> GetSentencedCells() {
            HashSet<Cell> sentenced = new HashSet<Cell>();
            Field.ForEachRune<RuneColored>(rune => {
                // Only coloured stones with a class and at least a basic line through their cell
                // can enter any shape search.
                if (rune.Class != HeroClass.None && Field.CheckForBaseCombinations(rune.Cell)) {
                    sentenced.Add(rune.Cell);
                }
            });
            return sentenced;
        }

        /// <summary>
        /// Рекурсивная функция, присоединяет линию из разноцветных камней одного цвета к уже существующему совпадению 
        /// (например соединяет прямую линию к существующему совпадению в виде уголка)
        /// </summary>
        /// <param name="center">Центр от которого нужно производить расширение линии</param>
        /// <param name="direction">Направление</param>
        /// <param name="class">Цвет камня приведенного к общей основе</param>
        /// <param name="minLength">Минимальная длина линии, этот параметр нужен для того чтобы не 
        /// рассматривать линии которые не соответствуют длине требуемой или не могут быть соединены с основным 
        /// (объединиются камни длина которых в линии равна или больше)</param>
        /// <param name="sentenced">Камни, которые можно анализировать, т.е. те что не участвуют в другом совпадении</param>
        /// <param name="combo">Совпадение к которому нужно ПРИСОЕДИНИТЬ линию</param>
        /// <param name="count">служит для отсчёта длины линии (изначально передается 0)</param>
        /// <param name="hasWildInMatch">Флаг, показывающий есть ли в текущем совпадении джокер</param>
        /// <returns>Итоговая длина линии (если она пересекается минимальной длине, или основному совпадению совпадает с ней, иначе 1)</returns>
        private int AddLineToMatch(Cell center, Cell.AdjacentCell direction, ref HeroClass @class, int minLength,
                                   HashSet<Cell> sentenced, List<Cell> combo, int count, bool hasWildInMatch) {
            // Recursion runs outward in a single direction until a stone fails; cells are added to
            // combo on the way back, farthest first.
            Cell neighbor = center.GetAdjacent(direction);
            if (null == neighbor ||
                neighbor.IsEmpty ||
                neighbor.Class == HeroClass.None ||
                neighbor.IsWild && hasWildInMatch ||
                !sentenced.Contains(neighbor)) {
                return count;
            }

            // Class is a flag set: the line keeps the colours shared by every stone, for example
            // All with Red gives Red.
            HeroClass common = @class & neighbor.Class;
            if (common == HeroClass.None) {
                return count;
            }

            if (neighbor.IsWild) {
                hasWildInMatch = true;
            }
            count = AddLineToMatch(neighbor, direction, ref common, minLength, sentenced, combo, count + 1, hasWildInMatch);

            // A cell is kept only when the whole branch reaches minLength; with minLength 0 every
            // reached cell is kept.
            if (count >= minLength) {
                combo.Add(neighbor);
                // The narrowed colour goes back to the caller only when cells were kept, so a
                // rejected branch does not narrow later branches.
                @class = common;
            }

            return count;
        }

        /// <summary>
        /// Возвращает был ли wild в текущем совпадении
        /// </summary>
        /// <param name="combo">Текущее совпадение</param>
        /// <returns>true если в текущем совпадении был wild</returns>
        private bool HasWildInMatch(List<Cell> combo) {
            return combo != null && combo.FirstOrDefault(cell => cell.IsWild) != null;
        }

        /// <summary>
        /// Анализ совпадений
        /// </summary>
        /// <param name="combinations">Совпадения</param>
        /// <param name="sentenced">Камни которые требуется зачистить</param>
        private void DetectMatches(out List<Combination> combinations, out List<Cell> sentenced) {

            // Получить набор ячеек из которых нужно исключить проанализированные на совпадения
            HashSet<Cell> matched = GetSentencedCells();

            // Если в поле меньше трёх доступных камней, то сразу же вернуть результат
            if (matched.Count < 3) {
                // Fewer than three candidate cells cannot form a line of three, so empty lists are
                // returned.
                combinations = new List<Combination>();
                sentenced = new List<Cell>();
                return;
            }

            // количество совпадений
            combinations = new List<Combination>(matched.Count / 3);
            
            // присоединить горизонтальные и вертикальные совпадения на 5 и больше к ячейкам
            foreach (var combo in DetectHorizontal(matched, 5)) {
                combinations.Add(combo);
            }
            foreach (var combo in DetectVertical(matched, 5)) {
                combinations.Add(combo);
            }

            // присоединить косые, угловые и брукву Т к ячейкам
            foreach (var combo in DetectCrosses(matched)) {
                combinations.Add(combo);
            }
            foreach (var combo in DetectCorners(matched)) {
                combinations.Add(combo);
            }
            foreach (var combo in DetectTShapes(matched)) {
                combinations.Add(combo);
            }

            // присоединить горизонтальные и вертикальные совпадения на 4
            foreach (var combo in DetectHorizontal(matched, 4)) {
                combinations.Add(combo);
            }
            foreach (var combo in DetectVertical(matched, 4)) {
                combinations.Add(combo);
            }

            // присоединить горизонтальные и вертикальные совпадения на 3
            foreach (var combo in DetectHorizontal(matched, 3)) {
                combinations.Add(combo);
            }
            foreach (var combo in DetectVertical(matched, 3)) {
                combinations.Add(combo);
            }

            // Candidates left unclaimed by any shape are returned to be destroyed separately.
            sentenced = new List<Cell>(matched);
        }

        #region Corner

        /// <summary>
        /// Анализы ячейки, выясняет образована ли она уголком
        /// </summary>
        /// <param name="center">Ячейка которую требуется проверить</param>
        /// <param name="direction">Направление в котором нужно продлить уголок</param>
        /// <param name="crossLeft">Направление в котором нужно продлить уголок</param>
        /// <param name="crossRight">Направление в котором нужно продлить уголок</param>
        /// <param name="class">Цвет камней</param>
        /// <param name="minLength">Минимальная длина линии, уголка (чтобы не анализировать линии длины меньше чем нужно)</param>
        /// <param name="sentenced">Проанализированные камни, которые более нельзя участвовать в других совпадениях</param>
        /// <returns>null если совпадения в уголке не обнаружено и само совпадение в противном случае</returns>
        private Combination DetectCorner(Cell center, Cell.AdjacentCell direction, Cell.AdjacentCell crossLeft, Cell.AdjacentCell crossRight, HeroClass @class, int minLength, HashSet<Cell> sentenced) {
            List<Cell> combo = new List<Cell>(7);

            // Добавляем меньшую ветвь к нашему совпадению уголка
            if (AddLineToMatch(center, direction, ref @class, 0, sentenced, combo, 0, center.IsWild) < 2) {
                combo.Clear();
                return null;
            }

            // Добавляем одну из ветвей длинной, которая не меньше минимальной.
            if (AddLineToMatch(center, crossLeft, ref @class, minLength, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength) {
                if (AddLineToMatch(center, crossRight, ref @class, minLength, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength) {
                    combo.Clear();
                    return null;
                }
                else {
                    AddLineToMatch(center, crossLeft, ref @class, 0, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild);
                }
            }
            else {
                AddLineToMatch(center, crossRight, ref @class, 0, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild);
            }

            // With minLength 2, at least 4 cells besides the centre are required, e.g. 2 up and 2
            // left, giving 5 with the centre.
            if (combo.Count >= 2 + minLength) {
                combo.Add(center);
                for (int i = 0, n = combo.Count; i < n; i++) {
                    // Cells are claimed only on success, so a failed attempt leaves every cell
                    // free for the next direction or shape.
                    sentenced.Remove(combo[i]);
                }
                return new Combination(center, combo.ToArray(), Field.Random);
            }

            combo.Clear();
            return null;
        }

        /// <summary>
        /// Анализирует камни в поле и возвращает ячейки уголком
        /// </summary>
        /// <param name="sentenced">Камни которые подлежат анализу</param>
        /// <returns>Ячейки</returns>
        private IEnumerable<Combination> DetectCorners(HashSet<Cell> sentenced) {
            foreach (Cell cell in Field.Cells) {
                if (!cell.HasColor || !sentenced.Contains(cell)) {
                    continue;
                }

                RuneColored center = cell.RuneAs<RuneColored>();
                HeroClass @class = center.Class;

                // The four orientations are tried in order and the first success wins; the class
                // is passed by value, so each attempt starts from the centre's colour.
                Combination combo = DetectCorner(cell, Cell.AdjacentCell.Above, Cell.AdjacentCell.Left, Cell.AdjacentCell.Right, @class, 2, sentenced) ??
                                    DetectCorner(cell, Cell.AdjacentCell.Below, Cell.AdjacentCell.Left, Cell.AdjacentCell.Right, @class, 2, sentenced) ??
                                    DetectCorner(cell, Cell.AdjacentCell.Left, Cell.AdjacentCell.Above, Cell.AdjacentCell.Below, @class, 2, sentenced) ??
                                    DetectCorner(cell, Cell.AdjacentCell.Right, Cell.AdjacentCell.Above, Cell.AdjacentCell.Below, @class, 2, sentenced);
                if (null != combo) {
                    yield return combo;
                }
            }
        }

        #endregion

        #region Cross

        /// <summary>
        /// Анализирует камни в поле и возвращает ячейки в виде косой
        /// </summary>
        /// <param name="sentenced">Камни которые подлежат анализу</param>
        /// <returns>Ячейки</returns>
        private IEnumerable<Combination> DetectCrosses(HashSet<Cell> sentenced) {
            // One buffer is reused for every cell and cleared after every candidate.
            List<Cell> combo = new List<Cell>(7);
            foreach (Cell cell in Field.Cells) {
                if (!cell.HasColor || cell.Class == HeroClass.None || !sentenced.Contains(cell)) {
                    continue;
                }

                Rune center = cell.Rune;
                HeroClass @class = center.Class;

                // сначала проверяем есть ли свободные камни по диагоналям вообще
                combo.Add(cell);
                bool cross = true;
                bool hasWild = cell.IsWild;
                // A cross needs all four direct neighbours to be usable and to share a colour with
                // the centre; one failure rejects the cell.
                foreach (var neighbor in cell.Adjacent) {
                    // если рядом нет камня, а также его нельзя использовать, то пропусить
                    if (null == neighbor ||
                        neighbor.IsEmpty ||
                        !neighbor.HasColor ||
                        neighbor.Class == HeroClass.None ||
                        (neighbor.Class == HeroClass.All && hasWild) ||
                        !sentenced.Contains(neighbor)) {
                        cross = false;
                        break;
                    }

                    // цвет общих камней диагоналей
                    HeroClass common = @class & neighbor.Class;
                    if (common == HeroClass.None) {
                        cross = false;
                        break;
                    }
                    @class = common;
                    if (neighbor.Class == HeroClass.All) {
                        hasWild = true;
                    }
                    combo.Add(neighbor);
                }

                if (!cross) {
                    combo.Clear();
                    continue;
                }

                for (Cell.AdjacentCell direction = Cell.AdjacentCell.Above; direction <= Cell.AdjacentCell.Left; ++direction) {
                    // Each arm is then extended past the first neighbour, stopping at the first
                    // cell that does not fit.
                    for (Cell adjacentCell = cell.GetAdjacent(direction).GetAdjacent(direction); adjacentCell != null; adjacentCell = adjacentCell.GetAdjacent(direction)) {
                        if (adjacentCell.IsEmpty ||
                            !adjacentCell.HasColor ||
                            adjacentCell.Class == HeroClass.None ||
                            (adjacentCell.Class == HeroClass.All && hasWild) ||
                            !sentenced.Contains(adjacentCell)) {
                            break;
                        }
                        HeroClass common = @class & adjacentCell.Class;
                        if (common != HeroClass.None) {
                            if (adjacentCell.Class == HeroClass.All) {
                                hasWild = true;
                            }
                            combo.Add(adjacentCell);
                            @class = common;
                        }
                        else {
                            break;
                        }
                    }
                }

                // The centre and all arm cells are claimed, so later shapes cannot reuse them.
                combo.ForEach(c => sentenced.Remove(c));
                yield return new Combination(cell, combo.ToArray(), Field.Random);
                combo.Clear();
            }
        }

        #endregion

        #region Line

        /// <summary>
        /// Производит зачистку списка, оставляя лишь последний камень из списка (если он джокер)
        /// </summary>
        /// <param name="cells">Список камней</param>
        private void ClearCellsList(List<Cell> cells) {
            // On an empty list nothing happens.
            int count = cells.Count;
            if (count > 0) {
                Cell lastCell = cells[count - 1];
                cells.Clear();
                // A trailing wild is kept because it can start the next line in a new colour.
                if (lastCell.IsWild) {
                    cells.Add(lastCell);
                }
            }
        }

        /// <summary>
        /// Рекурсивная функция, присоединяющая очередную ячейку к линии из ячеек одного цвета
        /// </summary>
        /// <param name="cell">Ячейка</param>
        /// <param name="combo">Список камней, к которому присоединяем ячейку</param>
        /// <param name="class">Цвет линии</param>
        /// <param name="length">Длина цепочки, которую мы ищем</param>
        /// <param name="sentenced">Камни которые мы можем использовать в анализе</param>
        /// <returns>Новое совпадение или null если совпадения для ячейки не образовалось</returns>
        private Combination AddCellToLineMatch(Cell cell, List<Cell> combo, ref HeroClass @class, int length, HashSet<Cell> sentenced) {
            // A break in the run closes it: it becomes a combination only at the required length;
            // otherwise the cells are dropped.
            if (null == cell || cell.IsEmpty || cell.Class == HeroClass.None || !sentenced.Contains(cell)) {
                Combination combination = null;
                if (combo.Count >= length) {
                    combination = new Combination(null, combo.ToArray(), Field.Random);
                    combo.ForEach(c => sentenced.Remove(c));
                }
                combo.Clear();
                return combination;
            }

            if (cell.HasColor) {
                if (combo.Count < 1) {
                    combo.Add(cell);
                    @class = cell.Class;
                }
                else {
                    HeroClass cellClass = cell.Class;
                    // объединяем цвет камней линии
                    HeroClass common = cellClass & @class;
                    // если больше не осталось общих цветов, то начать всё сначала
                    if (common != HeroClass.None && (cellClass != HeroClass.All || !HasWildInMatch(combo))) {
                        @class = common;
                        combo.Add(cell);
                    }
                    else {
                        Combination combination = null;
                        if (combo.Count >= length) {
                            combination = new Combination(null, combo.ToArray(), Field.Random);
                            combo.ForEach(c => sentenced.Remove(c));
                            combo.Clear();
                        }
                        else {
                            // A short run is dropped, but a trailing wild is kept as the start of
                            // the new run; if the breaking stone is itself a wild, that kept wild
                            // is dropped too, so a run never holds two.
                            ClearCellsList(combo);
                            if (cellClass == HeroClass.All && combo.Count > 0) {
                                combo.Clear();
                            }
                        }
                        // The breaking stone starts a new run with its own full colour.
                        @class = cellClass;
                        combo.Add(cell);
                        return combination;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Анализирует камни в поле и возвращает ячейки в виде линии
        /// </summary>
        /// <param name="sentenced">Камни которые подлежат анализу</param>
        /// <param name="length">Длина линии </param>
        /// <returns>Ячейки</returns>
        private IEnumerable<Combination> DetectHorizontal(HashSet<Cell> sentenced, int length) {
            List<Cell> combo = new List<Cell>(Field.Width);
            foreach (var y in Field.FromBottomToTop) {
                // Colour is reset for each row, and a null cell after the last column flushes any
                // run that reaches the edge.
                HeroClass @class = HeroClass.None;
                foreach (var x in Field.FromLeftToRight) {
                    Combination combination = AddCellToLineMatch(Field.GetCell(x, y), combo, ref @class, length, sentenced);
                    if (null != combination) {
                        yield return combination;
                    }
                }

                Combination end = AddCellToLineMatch(null, combo, ref @class, length, sentenced);
                if (null != end) {
                    yield return end;
                }
            }
        }

        /// <summary>
        /// Анализирует камни в поле и возвращает ячейки в виде линии
        /// </summary>
        /// <param name="sentenced">Камни которые подлежат анализу</param>
        /// <param name="length">Длина линии </param>
        /// <returns>Ячейки</returns>
        private IEnumerable<Combination> DetectVertical(HashSet<Cell> sentenced, int length) {
            List<Cell> combo = new List<Cell>(Field.Height);
            foreach (var x in Field.FromLeftToRight) {
                // Columns are scanned bottom to top, and a null cell after each column flushes a
                // run that reaches the edge.
                HeroClass @class = HeroClass.None;
                foreach (var y in Field.FromBottomToTop) {
                    Combination combination = AddCellToLineMatch(Field.GetCell(x, y), combo, ref @class, length, sentenced);
                    if (null != combination) {
                        yield return combination;
                    }
                }

                Combination end = AddCellToLineMatch(null, combo, ref @class, length, sentenced);
                if (null != end) {
                    yield return end;
                }
            }
        }

        #endregion

        #region TShapes

        /// <summary>
        /// Анализы ячейки, выясняет образована ли она буквой Т
        /// </summary>
        /// <param name="center">Ячейка которую требуется проверить</param>
        /// <param name="direction">Направление в котором нужно продлить THape</param>
        /// <param name="crossLeft">Направление в котором нужно продлить THape</param>
        /// <param name="crossRight">Направление в котором нужно продлить THape</param>
        /// <param name="class">Цвет камней</param>
        /// <param name="minLength">Минимальная длина линии, уголка (чтобы не анализировать линии длины меньше чем нужно)</param>
        /// <param name="sentenced">Проанализированные камни, которые более нельзя участвовать в других совпадениях</param>
        /// <returns>null если совпадения в THape не обнаружено и само совпадение в противном случае</returns>
        private Combination DetectTShape(Cell center, Cell.AdjacentCell direction, Cell.AdjacentCell crossLeft, Cell.AdjacentCell crossRight, HeroClass @class, int minLength, HashSet<Cell> sentenced) {
            List<Cell> combo = new List<Cell>(7);

            // Добавляем меньшую ветвь к THape и проверяем её длину
            if (AddLineToMatch(center, direction, ref @class, 0, sentenced, combo, 0, center.IsWild) < 2) {
                combo.Clear();
                return null;
            }

            // Добавляем одну из ветвей длинной, которая не меньше минимальной.
            if (AddLineToMatch(center, crossLeft, ref @class, minLength, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength) {
                combo.Clear();
                return null;
            }

            if (AddLineToMatch(center, crossRight, ref @class, 0, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength) {
                combo.Clear();
                return null;
            }

            // With minLength 1: 2 stem + 1 + 1 crossbar, plus the centre, gives at least 5 cells.
            if (combo.Count >= 2 + minLength + minLength) {
                combo.Add(center);
                combo.ForEach(cell => sentenced.Remove(cell));
                return new Combination(center, combo.ToArray(), Field.Random);
            }

            combo.Clear();
            return null;
        }

        /// <summary>
        /// Анализирует камни в поле и возвращает ячейки THape
        /// </summary>
        /// <param name="sentenced">Камни которые подлежат анализу</param>
        /// <returns>Ячейки</returns>
        private IEnumerable<Combination> DetectTShapes(HashSet<Cell> sentenced) {
            foreach (Cell cell in Field.Cells) {
                if (!cell.HasColor || cell.Class == HeroClass.None || !sentenced.Contains(cell)) {
                    continue;
                }

                Rune center = cell.Rune;
                HeroClass @class = center.Class;

                // T-shapes are checked after corners, so a cell already taken by a corner is never
                // part of a T.
                Combination combo = DetectTShape(cell, Cell.AdjacentCell.Above, Cell.AdjacentCell.Left, Cell.AdjacentCell.Right, @class, 1, sentenced) ??
                                    DetectTShape(cell, Cell.AdjacentCell.Below, Cell.AdjacentCell.Left, Cell.AdjacentCell.Right, @class, 1, sentenced) ??
                                    DetectTShape(cell, Cell.AdjacentCell.Left, Cell.AdjacentCell.Above, Cell.AdjacentCell.Below, @class, 1, sentenced) ??
                                    DetectTShape(cell, Cell.AdjacentCell.Right, Cell.AdjacentCell.Above, Cell.AdjacentCell.Below, @class, 1, sentenced);

                if (null != combo) {
                    yield return combo;
                }
            }
        }

        #endregion

        #endregion
    }
}
