/*
 * Models a Width by Height match-3 board kept as a flat cell array indexed x + y * Width, with
 * each cell holding at most one rune. A nested Generator plans a class for each cell from weighted
 * chances and refuses three in a line. That plan feeds both whole-board generation and the refill
 * that Avalanche performs through TryFall. Destroy and Convert variants gather runes by area,
 * class or list; DestroyRunes then marks them, sends one Destroy event, and destroys or activates
 * each one. CheckForMovementPossibility, the parameterless SwapRunes and Shuffle with its
 * RunesPool keep the board playable, and visible changes go out through Events.
 */
using Elsarex.Net.Protocol;
using Match3.Mechanics.Common;
using Match3.Mechanics.Events;
using Match3.Mechanics.Mechanics;
using Match3.Mechanics.Runes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rune = Match3.Mechanics.Runes.Rune;
using Type = Match3.Mechanics.Events.Rune.Type;

namespace Match3.Mechanics.Field
{
    /// <summary>
    /// Игровое поле обелона
    /// </summary>
    public sealed class Field
    {
        /// <summary>
        /// Возможные направления для проверки ячеек на наличие рун для обмена
        /// </summary>
        private readonly Cell.AdjacentCell[] ADJACENTS = new Cell.AdjacentCell[2]
        {
          Cell.AdjacentCell.Above,
          Cell.AdjacentCell.Right
        };
        /// <summary>
        /// Ячейки поля
        /// </summary>
        private readonly Cell[] cells;
        /// <summary>
        /// Генератор шаблонов рун
        /// </summary>
        private readonly Field.Generator generator;

        /// <summary>
        /// Инициализировать игровое поле лингвонов
        /// </summary>
        /// <param name="width"> Кол-во ячеек по горизонтали </param>
        /// <param name="height"> Кол-во ячеек по вертикали </param>
        public Field(int width, int height, bool tutorial)
        {
            Width = width;
            Height = height;
            Tutorial = tutorial;

            // Cell (x, y) lives at index x + y * Width, the same mapping used by GetCell, by the
            // Generator table and by GetBaseCombinationLength. On a 5 by 4 board, (2, 3) is index
            // 2 + 3 * 5 = 17.
            cells = new Cell[Width * Height];

            // Every cell is created in this pass before any cell runs UpdateAdjacentCells in the
            // next one, so when adjacency is updated every slot of cells already holds a Cell
            // object.
            for (int i = 0, l = cells.Length; i < l; i++)
                cells[i] = new Cell(i, this);

            for (int i = 0, l = cells.Length; i < l; i++)
                cells[i].UpdateAdjacentCells();

            // The diagonal fall direction starts at left. TryFallDiagonal flips the flag before
            // reading it on a tie, so the first tie sends the right-hand rune and later ties
            // alternate.
            AvalancheVectorIsLeft = true;
            // This single GameRandom is handed to the Generator and used for RunesPool draws in
            // Shuffle, so board planning and shuffling draw from the same instance;
            // Generate(Field) and Generate(GameField) overwrite its Seed.
            Random = new GameRandom();
            Events = new Events.Manager();
            Mechanics = new Mechanics.Mechanics(this);

            // Built after Random exists because the Generator keeps a reference to it. The
            // Generator receives no chances here; they arrive only through SetChances.
            generator = new Generator(width, height, Random);
        }
        /// <summary>
        /// Запустить лавину
        /// </summary>
        internal void Avalanche()
        {
            // Refills empty cells inside one AvalancheStart/AvalancheEnd pair. Each Fall event
            // names the source cell first and the destination second. It is sent before SwapRunes
            // moves the rune, so listeners still see the rune at its source.
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheStart);

            // The tutorial refill runs in three steps. First, existing runes drop straight down
            // with spawning off. Next, the Generator is loaded with the classes now on the board,
            // and only the slots still without a class are planned, so new classes are chosen
            // against the settled board. Finally, the second fall pass spawns them.
            if (Tutorial)
            {
                //  падение рун вначале
                foreach (Cell cell in cells)
                    if (cell.IsEmpty)
                    {
                        // With allowNewRunes false, TryFall only searches straight up through
                        // empty cells for a movable rune; it neither spawns new runes nor tries
                        // diagonal falls.
                        Cell fell = TryFall(cell, false);
                        if (fell != null)
                        {
                            Events.Send(Type.Fall, fell, cell);
                            SwapRunes(cell, fell);
                        }
                    }
                //  сгенерировать руны
                generator.Fill(this);
                // With allowWild true and resetCurrent false, the classes copied by Fill are kept,
                // and only slots whose copied class is None get a new class.
                generator.Generate(true, false);
                //  падение рун впоследние
                foreach (Cell cell in cells)
                    if (cell.IsEmpty)
                    {
                        // This second pass has spawning and diagonal falls enabled. Cells still
                        // empty after the first pass are filled from the plan made just above.
                        Cell fell = TryFall(cell);
                        if (fell != null)
                        {
                            Events.Send(Type.Fall, fell, cell);
                            SwapRunes(cell, fell);
                        }
                    }
            }
            else
            {
                // Outside the tutorial the whole plan is rebuilt from scratch. Each planned class
                // avoids lines only with its planned neighbours, not with the runes actually on
                // the board.
                generator.Generate();
                // Cells are visited once each in index order. A cell that a rune leaves during
                // this loop is refilled only if the loop has not yet passed its index.
                foreach (Cell cell in cells)
                    if (cell.IsEmpty)
                    {
                        Cell fell = TryFall(cell);
                        if (fell != null)
                        {
                            Events.Send(Type.Fall, fell, cell);
                            SwapRunes(cell, fell);
                        }
                    }
            }

            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
        }
        /// <summary>
        /// Попытаться выввести ячейку в вертикаль
        /// </summary>
        /// <param name="cell"> Ячейка, из которой происходит падение руны в ячейку назначения </param>
        /// <param name="dstCell"> Ячейка назначения, куда будет падать руна </param>
        /// <returns> Упавшая </returns>
        private Cell TryFallVertical(Cell cell, Cell dstCell, bool allowNewRunes)
        {
            // Walks upward from cell through empty cells until something decides the fall. A
            // movable rune is returned as the source, and an immovable one returns null and blocks
            // this column. Reaching an empty cell with nothing above either spawns a rune there or
            // gives null when spawning is off.
            if (cell == null)
                return null;

            if (cell.IsEmpty)
            {
                if (cell.Above != null)
                    return TryFallVertical(cell.Above, dstCell, allowNewRunes);
                else if (allowNewRunes)
                {
                    // The new rune gets the class the Generator planned for dstCell, the cell it
                    // will land in. It is placed in the topmost empty cell without an Emergence
                    // event, and returning that top cell makes the caller move it down into
                    // dstCell.
                    var rune = SpawnRune(generator.Get(dstCell.X, dstCell.Y), cell, false);
                    return cell;
                }
                return null;
            }
            else if (cell.IsMovable)
                return cell;

            return null;
        }
        /// <summary>
        /// Попытааться вывести ячейку на диагональ
        /// </summary>
        /// <param name="cell"> Ячейка, которую необходимо вывести </param>
        /// <returns> Упавшая </returns>
        private Cell TryFallDiagonal(Cell cell)
        {
            // Called only from TryFall after cell.Above was found non-null. It looks at the two
            // cells diagonally above, whose movable runes can slide sideways into cell.
            Cell left = cell.Above.Left;
            Cell right = cell.Above.Right;

            bool hasLeft = left != null && left.IsMovable;
            bool hasRight = right != null && right.IsMovable;

            // When both diagonals can fall, the shared direction flag is flipped first and then
            // read, so consecutive ties alternate sides. From the initial left setting, the first
            // tie sets the flag to false and returns right.
            if (hasLeft && hasRight)
            {
                AvalancheVectorIsLeft = !AvalancheVectorIsLeft;

                return !AvalancheVectorIsLeft ? right : left;
            }
            else
            {
                if (hasLeft)
                {
                    return left;
                }
                else if (hasRight)
                {
                    return right;
                }
                else if (left == null && right == null)
                {
                    return null;
                }
                else
                {
                    // At least one diagonal cell exists but holds nothing movable. The two sides
                    // are ordered by the current flag without flipping it, and TryFall is asked
                    // recursively for a rune that could fall into that diagonal cell. That rune is
                    // then returned as the source for cell itself. A missing side gives null from
                    // TryFall, so the other side is tried next.
                    if (!AvalancheVectorIsLeft)
                    {
                        Cell temp = left;
                        left = right;
                        right = temp;
                    }
                    return TryFall(left) ?? TryFall(right);
                }
            }
        }
        /// <summary>
        /// Попытаться упасть, если есть возможность то Лавина соединяет позиции
        /// </summary>
        /// <returns> Ячейка куда упал лингвон </returns>
        private Cell TryFall(Cell cell, bool allowNewRunes = true)
        {
            // Returns the cell whose rune should move into cell, or null. When a cell lies above,
            // the vertical search runs first, and diagonals are tried only if it fails and
            // spawning is on.
            if (cell == null)
                return null;

            if (cell.Above != null)
                return TryFallVertical(cell.Above, cell, allowNewRunes) ?? (allowNewRunes ? TryFallDiagonal(cell) : null);
            else if (allowNewRunes)
            {
                // For a cell with nothing above and spawning on, the planned class is spawned
                // straight into cell and cell itself is returned. Avalanche then sends Fall from
                // cell to cell and calls SwapRunes(cell, cell), which returns at once because both
                // arguments are the same, so the new rune stays in place.
                var rune = SpawnRune(generator.Get(cell.X, cell.Y), cell, false);
                // A planned class of None makes SpawnRune return null, so nothing is returned and
                // the cell stays empty.
                return rune != null ? cell : null;
            }

            return null;
        }
        /// <summary>
        /// Уничтожить руны по радиусу от выбранного центра расширения
        /// </summary>
        /// <param name="center"> Центр распространения деструкции </param>
        /// <param name="onlyBase"> Лунны только базового типа </param>
        public void DestroyAll(Cell center, bool onlyBase)
        {
            // Targets every rune on the board. With onlyBase false, each visited rune that
            // implements IRuneActivatable has ActivateOnDestroy set to false before DestroyRune
            // applies its filter.
            if (center == null)
                return;
            var destroyedRunes = new List<Rune>();
            ForEachRune<Rune>(rune => DeactivateAndDestroyRune(destroyedRunes, rune, center, onlyBase));
            DestroyRunes(destroyedRunes, center);
        }
        /// <param name="center"> Центр распространения деструкции </param>
        /// <param name="onlyBase"> Лунны только базового типа </param>
        /// <param name="class"> Классы рун </param>
        public void Destroy(Cell center, bool onlyBase, HeroClass @class)
        {
            if (center == null)
                return;
            var destroyedRunes = new List<Rune>();
            // Same flow as DestroyAll, limited to runes whose cell class intersects @class
            // according to ForEachRune's class filter.
            ForEachRune<Rune>(rune => DeactivateAndDestroyRune(destroyedRunes, rune, center, onlyBase), @class);
            DestroyRunes(destroyedRunes, center);
        }
        public void Destroy(Cell center, bool onlyBase, Axis axis, int radius)
        {
            if (center == null)
                return;
            var destroyedRunes = new List<Rune>();
            // Area destruction does not clear activation, so collected runes keep their
            // ActivateOnDestroy value. ForEachRune can reach a rune more than once where rows,
            // columns and the diamond overlap, and the Contains check in DestroyRune keeps each
            // rune in the list only once.
            ForEachRune(center,
                        axis,
                        radius,
                        rune => DestroyRune(destroyedRunes, rune, center, onlyBase));
            DestroyRunes(destroyedRunes, center);
        }
        public void Destroy(List<Cell> cells)
        {
            // The caller's own list is filtered by RemoveAll and reordered by Sort, so the caller
            // sees both changes. Cells that are empty, or whose rune is already destroyed or
            // already marked by another destruction, are dropped.
            if (cells == null || cells.Count < 1)
                return;
            cells.RemoveAll(cell => cell.IsEmpty || cell.Rune.IsDestroyed || cell.Rune.IsMarked);
            if (cells.Count < 1)
                return;
            // The centroid uses integer division, which truncates. For cells (2,5), (3,5) and
            // (4,5) it is (3,5), with distances 1, 0 and 1, so (3,5) becomes cells[0].
            int centerX = 0, centerY = 0;
            foreach (var cell in cells)
            {
                centerX += cell.X;
                centerY += cell.Y;
            }
            centerX /= cells.Count;
            centerY /= cells.Count;
            // Cells are ordered by their distance (|dx| + |dy|) from the centroid; cells[0], the
            // nearest, is used as the destruction centre.
            cells.Sort((a, b) => (Math.Abs(a.X - centerX) + Math.Abs(a.Y - centerY)).CompareTo(
                                 Math.Abs(b.X - centerX) + Math.Abs(b.Y - centerY)));
            // The centre's rune is already in the list, and first in it, so DestroyRunes does not
            // add it again. Passing deactivateCenter false leaves that rune's activation as it
            // was.
            DestroyRunes(cells.Select(cell => cell.Rune).ToList(), cells[0], false, false);
        }
        public void Destroy(Cell cell)
        {
            // The single-cell form goes through the list version, so the same filtering of empty,
            // destroyed and marked cells applies.
            Destroy(new List<Cell>() { cell });
        }
        /// <summary>
        /// Конвертировать руны в зоне распространения преобразователя
        /// </summary>
        /// <param name="center"> Центра приложения эффекта </param>
        /// <param name="onlyBase"> Преобразовывать только простые руны </param>
        /// <param name="createRune"> Метод создания новой руны </param>
        public void ConvertAll(Cell center, bool onlyBase, bool needDestroy, Func<Cell, Rune> createRune)
        {
            // Converts every non-empty cell except center. With needDestroy, the newly created
            // runes are collected and then destroyed together with the centre. Otherwise
            // destroyedRunes stays null and ConvertRune collects nothing.
            if (center == null || createRune == null)
                return;
            var destroyedRunes = needDestroy ? new List<Rune>() : null;
            ForEachNotEmptyCell(cell => ConvertRune(destroyedRunes, cell, center, onlyBase, createRune, needDestroy));
            if (needDestroy)
                DestroyRunes(destroyedRunes, center);
        }
        /// <summary>
        /// Конвертировать руны в зоне распространения преобразователя
        /// </summary>
        /// <param name="center"> Центра приложения эффекта </param>
        /// <param name="onlyBase"> Преобразовывать только простые руны </param>
        /// <param name="class"> Класс рун для преобразования </param>
        /// <param name="createRune"> Метод создания новой руны </param>
        public void Convert(Cell center, bool onlyBase, bool needDestroy, HeroClass @class, Func<Cell, Rune> createRune)
        {
            if (center == null || createRune == null)
                return;
            var destroyedRunes = needDestroy ? new List<Rune>() : null;
            // The class filter reads the rune present when the loop reaches each cell. Conversion
            // replaces only that cell's rune, so the walk over the cell array carries on
            // unchanged.
            ForEachRune<Rune>(rune =>
                              ConvertRune(destroyedRunes, rune.Cell, center, onlyBase, createRune, needDestroy),
                              @class);
            if (needDestroy)
                DestroyRunes(destroyedRunes, center);
        }
        public void Convert(Cell center, bool onlyBase, bool needDestroy, Axis axis, int radius, Func<Cell, Rune> createRune)
        {
            if (center == null || createRune == null)
                return;
            var destroyedRunes = needDestroy ? new List<Rune>() : null;
            // Converts whatever ForEachRune reaches in the area around center; ConvertRune skips
            // the centre cell itself.
            ForEachRune(center, axis, radius, rune => ConvertRune(destroyedRunes, rune.Cell, center, onlyBase, createRune, needDestroy));
            if (needDestroy)
                DestroyRunes(destroyedRunes, center);
        }
        public void Convert(Cell cell, Func<Cell, Rune> createRune)
        {
            if (cell == null || createRune == null)
                return;
            // Passing a null centre excludes no cell, onlyBase false allows any rune type, and no
            // destroy list is kept.
            ConvertRune(null, cell, null, false, createRune, false);
        }
        public void Convert(Cell center, List<Cell> cells, bool needDestroy, Func<Cell, Rune> createRune)
        {
            if (center == null || createRune == null || cells == null || cells.Count < 1)
                return;
            var destroyedRunes = needDestroy ? new List<Rune>() : null;
            // ConvertRune receives null instead of center, so the centre cell is converted too if
            // it appears in cells. Here center serves only as the DestroyRunes centre.
            cells.ForEach(cell => ConvertRune(destroyedRunes, cell, null, false, createRune, needDestroy));
            if (needDestroy)
                DestroyRunes(destroyedRunes, center);
        }
        private void DestroyRune(List<Rune> destroyedRunes, Cell cell, Cell center, bool onlyBase)
        {
            if (cell != null && !cell.IsEmpty)
                DestroyRune(destroyedRunes, cell.Rune, center, onlyBase);
        }
        private void DestroyRune(List<Rune> destroyedRunes, Rune rune, Cell center, bool onlyBase)
        {
            // A rune is collected only if it is not already in the list, is not destroyed or
            // marked, and is not the centre's rune, which DestroyRunes adds separately. With
            // onlyBase, only simple or wild runes qualify. Contains is a linear scan of the list.
            if (rune != null &&
                !rune.IsDestroyed &&
                !rune.IsMarked &&
                rune.Cell != center &&
                (!onlyBase || rune.Cell.IsSimple || rune.Cell.IsWild) && 
                !destroyedRunes.Contains(rune))
            {
                destroyedRunes.Add(rune);
            }
        }
        private void ConvertRune(List<Rune> destroyedRunes, Cell cell, Cell center, bool onlyBase, Func<Cell, Rune> createRune, bool destroyAfterConvertion)
        {
            if (cell != null &&
                !cell.IsEmpty &&
                cell != center &&
                createRune != null && 
                (!onlyBase || cell.IsSimple|| cell.IsWild))
            {
                // The old rune is deactivated before Destroy so that its on-destroy activation is
                // off. The new rune is then spawned without an Emergence event, and a Conversion
                // event carries the replaced rune.
                Rune rune = cell.Rune;
                DeactivateRune(rune);
                rune.Destroy();
                SpawnRune(createRune(cell), cell, false);
                Events.Send(new Conversion(cell, destroyAfterConvertion, new Rune[] { rune }));
                // The rune added here is cell.Rune after SpawnRune, which is the newly created
                // one, so needDestroy destroys the converted result.
                if (destroyedRunes != null)
                    destroyedRunes.Add(cell.Rune);
            }
        }
        private void DeactivateRune(Rune rune)
        {
            // Runes that do not implement IRuneActivatable are left as they are.
            if (rune is IRuneActivatable)
                (rune as IRuneActivatable).ActivateOnDestroy = false;
        }
        private void DeactivateAndDestroyRune(List<Rune> destroyedRunes, Rune rune, Cell center, bool onlyBase)
        {
            // Activation is cleared only when onlyBase is false. It happens before DestroyRune
            // filters, so it also applies to runes that DestroyRune then does not collect.
            if (!onlyBase)
                DeactivateRune(rune);
            DestroyRune(destroyedRunes, rune, center, onlyBase);
        }
        /// <summary>
        /// Уничтожить руны
        /// </summary>
        /// <param name="destroyedRunes"> Уничтожаемые руны </param>
        /// <param name="center"> Центр распространения деструкции </param>
        private void DestroyRunes(List<Rune> destroyedRunes, Cell center, bool useEmptyList = false, bool deactivateCenter = true)
        {
            // Requires a non-null center. The centre's rune is appended after the caller's
            // collection, so in the area and class paths it comes last unless it is already
            // present. Super runes earlier in the list are therefore activated before the centre's
            // own rune is destroyed.
            if (!center.IsEmpty)
            {
                if(deactivateCenter)
                    DeactivateRune(center.Rune);
                // Passing null as the centre here stops the rune.Cell != center test from
                // excluding the centre's rune.
                DestroyRune(destroyedRunes, center, null, false);
            }
            // The whole batch is marked before the event and before any rune is destroyed. Any
            // Destroy call that runs while these runes are pending then skips them through the
            // IsMarked checks in DestroyRune and Destroy(List).
            destroyedRunes.ForEach(rune => rune.IsMarked = true);
            // One Destroy event covers the whole batch; useEmptyList true sends null in place of
            // the list.
            Events.Send(new Destroy(center, useEmptyList ? null : destroyedRunes));
            // Super runes are activated with the centre's rune instead of being destroyed; every
            // other rune gets Destroy.
            destroyedRunes.ForEach(rune => {
                if (rune is RuneSuper)
                {
                    (rune as RuneSuper).ActivateWith(center.Rune, true, true);
                }
                else
                {
                    rune.Destroy();
                }
            });
        }
        /// <summary>
        /// Создать поле путем генерации
        /// </summary>
        public void Generate()
        {
            // Clears the board, plans a fresh layout and fills every cell through SetRune without
            // events: a RuneWild where the plan says All, a RuneColored elsewhere. CreateInstance
            // and a Fall from each cell to itself are sent inside one avalanche only after the
            // layout is final, including any rescue swap.
            DestroyRunes();
            generator.Generate();
            ForEachCell(cell =>
            {
                HeroClass @class = generator.Get(cell.X, cell.Y);
                Rune rune = @class != HeroClass.All ? ((Rune)new RuneColored(@class, this)) : new RuneWild(this);
                SetRune(cell, rune);
            });
            // The plan avoids ready-made lines but does not ensure that a move exists, so
            // SwapRunes searches for a pair exchange that creates one.
            if (!CheckForMovementPossibility())
                SwapRunes();
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheStart);
            ForEachCell(cell => {
                Events.Send(Type.CreateInstance, cell, null);
                Events.Send(Type.Fall, cell, cell);
            });
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
        }

        public void Generate(Func<Cell, HeroClass> actionCreateRune)
        {
            // Fills each cell with the class returned by actionCreateRune. None leaves the cell
            // empty because SpawnRune returns null for it. New runes get both CreateInstance and
            // Emergence events.
            if (actionCreateRune == null)
                return;
            // Удаляем старые руны
            DestroyRunes();
            // Генерируем новые руны

            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheStart);
            ForEachCell(cell => {
                // A rune still linked to the cell is unlinked in both directions before spawning,
                // so it no longer refers to this cell.
                if (!cell.IsEmpty)
                {
                    cell.Rune.Cell = null;
                    cell.Rune = null;
                }
                SpawnRune(actionCreateRune(cell), cell);
            });

            // A Fall from each cell to itself is sent for every cell, empty ones included.
            ForEachCell(cell => {
                Events.Send(Type.Fall, cell, cell);
            });
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
        }
        public void Generate(Field field)
        {
            // Rebuilds this board from another Field by coordinates. Only simple, wild, bonus
            // line, bonus bomb and super clean-up runes are rebuilt, keeping their class, axis and
            // radius. Any other kind leaves the target cell empty after DestroyRunes.
            if (field == null)
                return;
            DestroyRunes();
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheStart);
            field.ForEachRune<Rune>(rune =>
            {
                // A source coordinate outside this board gives null, and that rune is dropped.
                Cell copyCell = GetCell(rune.Cell.X, rune.Cell.Y);
                if (copyCell != null)
                {
                    Rune copyRune = null;
                    if (rune.Cell.IsSimple)
                        copyRune = CreateRune(rune.Class);
                    else if (rune.Cell.IsWild)
                        copyRune = CreateRune(HeroClass.All);
                    else if (rune.Cell.IsBonus)
                    {
                        if (rune.Cell.RuneIs<RuneBonusLine>())
                            copyRune = new RuneBonusLine((rune as RuneBonusLine).Axis, rune.Class, this);
                        else if (rune.Cell.RuneIs<RuneBonusBomb>())
                            copyRune = new RuneBonusBomb((rune as RuneBonusBomb).Radius, rune.Class, this);
                    }
                    else if(rune.Cell.IsSuper)
                    {
                        if (rune.Cell.RuneIs<RuneSuperCleanUp>())
                            copyRune = new RuneSuperCleanUp(this);
                    }
                    if (copyRune != null)
                    {
                        if (!copyCell.IsEmpty)
                        {
                            copyCell.Rune.Cell = null;
                            copyCell.Rune = null;
                        }
                        SpawnRune(copyRune, copyCell);
                    }
                }
            }, false);
            ForEachCell(cell => {
                Events.Send(Type.Fall, cell, cell);
            });
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
            // The source field's Random seed is assigned to this field's Random after the copy.
            Random.Seed = field.Random.Seed;
        }

        public void Generate(GameField field)
        {
            // Rebuilds the board from protocol data whose runes are listed in cell index order.
            // Entry i goes to x = i % Width, y = i / Width, so with Width 7 entry 9 lands at
            // (2,1). More entries than cells, or an unknown rune type, raises an exception.
            if (field == null)
                return;
            DestroyRunes();
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheStart);
            int index = 0;
            foreach (var rune in field.runes)
            {
                var cell = GetCell(index++);
                if (cell == null)
                    throw new Exception($"Сервер думает, что у нас есть ячейка {{x: {(index - 1) % Width}, y: {(index - 1) / Width}}}");

                Rune newRune = null;
                switch(rune.type)
                {
                    case RuneType.COLORED:
                        newRune = CreateRune(rune.color.ToGameHeroClass());
                        break;
                    case RuneType.WILD:
                        newRune = CreateRune(HeroClass.All);
                        break;
                    case RuneType.BONUS_LINE_VERTICAL:
                        newRune = new RuneBonusLine(Axis.Vertical, rune.color.ToGameHeroClass(), this);
                        break;
                    case RuneType.BONUS_LINE_HORIZONTAL:
                        newRune = new RuneBonusLine(Axis.Horizontal, rune.color.ToGameHeroClass(), this);
                        break;
                    case RuneType.BONUS_BOMB:
                        // Bombs from protocol data get radius 1.
                        newRune = new RuneBonusBomb(1, rune.color.ToGameHeroClass(), this);
                        break;
                    case RuneType.SUPER_CLEANUP:
                        newRune = new RuneSuperCleanUp(this);
                        break;
                    default:
                        throw new Exception($"Сервер сморозил фигню в ячейке x: {cell.X} y: {cell.Y}");
                }

                if(newRune != null)
                {
                    if(!cell.IsEmpty)
                    {
                        cell.Rune.Cell = null;
                        cell.Rune = null;
                    }
                    SpawnRune(newRune, cell);
                }
            }

            ForEachCell(cell => {
                Events.Send(Type.Fall, cell, cell);
            });
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
            // The seed is taken from the message's generatorSeed after all runes are placed.
            Random.Seed = field.generatorSeed;
        }

        /// <summary>
        /// Уничтожить все руны на поле
        /// </summary>
        public void DestroyRunes()
        {
            if (cells == null)
                return;
            // DestroyInstance is sent while the rune is still in the cell; SetRune(cell, null)
            // then unlinks both sides.
            ForEachNotEmptyCell(cell => {
                Events.Send(Type.DestroyInstance, cell, null);
                SetRune(cell, null);
            });
        }
        /// <summary>
        /// Создать руну в указанной ячейке
        /// </summary>
        /// <param name="rune"> Создаваемая руна </param>
        /// <param name="cell"> Ячейка для размещения руны </param>
        internal bool SpawnRune(Rune rune, Cell cell, bool emergenceEvent = true)
        {
            // Places the rune via SetRune, then sends CreateInstance and, unless suppressed,
            // Emergence. Returns false, with no event, when either argument is null.
            if (rune == null || cell == null)
                return false;
            SetRune(cell, rune);
            Events.Send(Type.CreateInstance, cell, null);
            if (emergenceEvent)
                Events.Send(Type.Emergence, cell, null);
            return true;
        }
        public Rune SpawnRune(HeroClass @class, Cell cell, bool emergenceEvent = true)
        {
            // None produces no rune. All produces a RuneWild and any other class a RuneColored
            // through CreateRune.
            if (@class == HeroClass.None || cell == null)
                return null;
            Rune rune = CreateRune(@class);
            return SpawnRune(rune, cell, emergenceEvent) ? rune : null;
        }
        private Rune CreateRune(HeroClass @class)
        {
            return @class != HeroClass.All ? (Rune)new RuneColored(@class, this) : new RuneWild(this);
        }
        /// <summary>
        /// Задать руну для указанной ячейки
        /// </summary>
        /// <param name="cell"> Ячейка </param>
        /// <param name="rune"> Руна </param>
        internal void SetRune(Cell cell, Rune rune)
        {
            // SetRune moves a rune rather than just assigning it. With rune R in cell B and rune Q
            // in target A, Q.Cell becomes B and B.Rune becomes Q, then A.Rune becomes R and R.Cell
            // becomes A, so R and Q trade places. If A is empty, B ends up empty. A new rune with
            // no cell leaves Q detached, and a null rune empties A.
            if (cell != null && !cell.IsEmpty)
                cell.Rune.Cell = rune == null ? null : rune.Cell;
            if (rune != null && rune.Cell != null)
                rune.Cell.Rune = cell == null ? null : cell.Rune;
            if (cell != null)
                cell.Rune = rune;
            if (rune != null)
                rune.Cell = cell;
        }

        /// Проверить наличие возможных совпадений (обмен двух соседних ячеек)
        internal bool CheckForMovementPossibility()
        {
            // Returns true as soon as one move exists. A move is a super rune next to a rune it
            // can activate with or next to a bonus or super, a bonus next to a bonus or super, or
            // a coloured rune whose swap with its Above or Right neighbour makes a line of three.
            // Immovable cells are skipped.
            foreach (Cell cell in cells)
            {
                // Фишка не может быть не передвигаемой
                if (!cell.IsMovable)
                    continue;

                // Супер-фишка + обычная (бонусная, супер)
                if (cell.IsSuper)
                {
                    foreach (Cell supaCell in cell.Adjacent)
                        if (supaCell != null)
                            if (cell.RuneAs<RuneSuper>().CanActivateWith(supaCell.Rune) || supaCell.IsBonus || supaCell.IsSuper)
                                return true;
                }

                // Бонусная фишка + бонусная, супер
                if (cell.IsBonus)
                {
                    // A bonus counts here only when it is next to another bonus or a super; plain
                    // neighbours do not make a move for it.
                    foreach (Cell notSuperCell in cell.Adjacent)
                        if (notSuperCell != null)
                            if (notSuperCell.IsBonus || notSuperCell.IsSuper)
                                return true;
                }


                // Простая фишка меняет положение с соседей
                if (cell.HasColor)
                {
                    // Проверяем свой кружок с его соседями
                    foreach (Cell.AdjacentCell direction in ADJACENTS)
                    {
                        Cell adjCell = cell.GetAdjacent(direction);

                        // Соседа нет
                        if (adjCell == null)
                            continue;

                        if (!adjCell.IsMovable)
                            continue;

                        // The swap is performed for real: both runes are exchanged, both wild
                        // classes set to All, and the line test runs at both positions. Wild
                        // classes then go back to None and the runes are swapped back before the
                        // result is used, so the board is unchanged whether or not the method
                        // returns here.
                        SwapRunes(cell, adjCell);
                        cell.SetWildClass(HeroClass.All);
                        adjCell.SetWildClass(HeroClass.All);
                        bool result = CheckForBaseCombinations(cell) || CheckForBaseCombinations(adjCell);
                        cell.SetWildClass(HeroClass.None);
                        adjCell.SetWildClass(HeroClass.None);
                        SwapRunes(cell, adjCell);

                        if (result)
                            return true;
                    }
                }
            }
            return false;
        }

        internal void Shuffle()
        {
            // Plans a new layout without wild classes; it supplies the classes that wild runes are
            // converted to below.
            generator.Generate(false);

            RunesPool pool = new RunesPool();
            // Wild runes are collected first and converted in place, with no destruction, to
            // coloured runes of their planned class before the pool is filled.
            List<Cell> wildCells = new List<Cell>(Width * Height);
            foreach (Cell cell in cells)
            {
                if(cell != null && cell.IsWild)
                {
                    wildCells.Add(cell);
                }
            }
            if(wildCells.Count > 0)
                Convert(GetCell(Width / 2, Height / 2), wildCells, false, cell => CreateRune(generator.Get(cell.X, cell.Y)));
            // Every rune is moved into the pool and its cell emptied with SetRune, which also
            // clears the rune's own Cell link. The rune objects themselves are reused rather than
            // recreated.
            foreach(Cell cell in cells)
            {
                if(cell != null && !cell.IsEmpty)
                {
                    pool.Add(cell.Rune);
                    SetRune(cell, null);
                }
            }
            // Lays the pooled runes back, starting at (0,0) in index order, with backtracking so
            // that no line of three forms.
            GenerateCellFromPool(0, 0, pool);

            if (!CheckForMovementPossibility())
                SwapRunes();

            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheStart);
            // Only Fall events are sent, from each occupied cell to itself, because no rune was
            // created.
            ForEachNotEmptyCell(cell => {
                Events.Send(Type.Fall, cell, cell);
            });
            Events.Send(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
        }

        /// <summary>
        /// Recursive backtracking over cells in index order; it returns true once the last cell is
        /// filled. exclude holds the classes that failed at this cell during this call and starts
        /// empty at each depth. Recursion depth equals the number of cells.
        /// </summary>
        private bool GenerateCellFromPool(int x, int y, RunesPool pool)
        {
            HeroClass exclude = HeroClass.None;
            Cell cell = cells[x + y * Width];
            // The next position wraps to the start of the next row: with Width 3, (2,0) is
            // followed by (0,1). After the last cell, ny equals Height.
            int nx = x + 1 < Width ? x + 1 : 0;
            int ny = x + 1 < Width ? y : y + 1;
            while (true)
            {
                // A null rune means the pool holds nothing outside exclude. This cell cannot be
                // filled, so the caller backtracks.
                Rune rune = pool.Get(exclude, Random);
                if (rune == null)
                    return false;
                SetRune(cell, rune);
                // A rune that completes a line is taken back and its class excluded; class All is
                // never added to exclude.
                if (CheckForBaseCombinations(cell))
                {
                    SetRune(cell, null);
                    if (rune.Class != HeroClass.All)
                        exclude |= rune.Class;
                }
                else
                {
                    // The rune is accepted for now: it is removed from the pool and the rest of
                    // the board is attempted. If that fails, the rune is taken back, returned to
                    // the pool and its class excluded here.
                    pool.Remove(rune);
                    if (ny >= Height || GenerateCellFromPool(nx, ny, pool))
                        return true;
                    else
                    {
                        SetRune(cell, null);
                        if (rune.Class != HeroClass.All)
                            exclude |= rune.Class;
                        pool.Add(rune);
                    }
                }
            }
        }

        private void SwapRunes()
        {
            // Searches for two cells whose runes, once exchanged, leave no line of three at either
            // position and make CheckForMovementPossibility true. The first such swap is kept and
            // every other tried swap is undone, so if none works the board is as before.
            int i = 0, w = Width, h = Height;
            for(;i < h; ++i)
            {
                // Cell A ranges over every column except the last. Cell B starts at the next index
                // in A's row and continues through all later rows, so each pair is tried at most
                // once. With width 4 and A at (1,2), B runs through (2,2) and (3,2), then every
                // cell of the later rows.
                int j = 0, iw = i * w;
                for(;j < w - 1; ++j)
                {
                    Cell cellA = cells[j + iw];
                    Rune runeA = cellA.Rune;
                    int jj = j >= w - 1 ? 0 : j + 1;
                    int ii = j >= w - 1 ? i + 1 : i;
                    for(int k = ii; k < h; ++k)
                    {
                        int l = k == ii ? jj : 0, kw = k * w;
                        for(;l < w;++l)
                        {
                            Cell cellB = cells[l + kw];
                            Rune runeB = cellB.Rune;
                            SwapRunes(cellA, cellB);
                            // After the swap, runeA sits in cellB and runeB in cellA, so each
                            // rune's line is tested at its new cell. Empty cells and runes of
                            // class None skip that test.
                            if(runeA == null || runeA.Class == HeroClass.None || !CheckForBaseCombinations(cellB))
                            {
                                if (runeB == null || runeB.Class == HeroClass.None || !CheckForBaseCombinations(cellA))
                                {
                                    if (CheckForMovementPossibility())
                                        return;
                                }
                            }
                            SwapRunes(cellA, cellB);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получить длину комбинации в указанном направлении
        /// </summary>
        /// <param name="cell"> Ячейка </param>
        /// <param name="dx"> Смещение по X </param>
        /// <param name="dy"> Смещение по Y </param>
        /// <param name="hasWild"> 
        /// Следует ли учесть подбор руны подстановки даже в том случае, 
        /// если комбинация с её использованием даст здесь комбинацию длине 2 и более 
        /// </param>
        /// <param name="class"> Класс руны, с которой ведется сравнение </param>
        private int GetBaseCombinationLength(Cell cell, int dx, int dy, ref bool hasWild, out HeroClass @class)
        {
            // Counts the cells beyond cell in one direction that can join its line. The running
            // class starts as cell.Class and is narrowed by AND with each joined cell, so a run
            // continues only while a common class remains. hasWild is shared with the opposite
            // direction, so at most one wild cell joins the whole line.
            int length = 0;
            int x = cell.X;
            int y = cell.Y;
            @class = cell.Class;
            while (true)
            {
                x += dx;
                y += dy;
                if (x < 0 || x >= Width || y < 0 || y >= Height)
                    break;
                Cell nextCell = cells[x + y * Width];
                if (nextCell.IsEmpty || !@class.Intersects(nextCell.Class))
                    break;
                if (nextCell.IsWild)
                {
                    if (hasWild)
                        break;
                    hasWild = true;
                }
                @class &= nextCell.Class;
                length++;
            }
            return length;
        }

        /// <summary>
        /// Получить длину комбинации по горизонтали
        /// </summary>
        /// <param name="cell"> Ячейка </param>
        /// <returns> Длина комбинации </returns>
        private int GetBaseCombinationLengthX(Cell cell)
        {
            HeroClass leftClass, rightClass;
            bool hasWild = cell.IsWild;
            // Example: the cell and its two left neighbours have class A, and the right neighbour
            // has class B. Left gives 2 with class A; right stops at once and gives 0 with class A
            // unchanged. The classes are equal, so the lengths add to 2 and
            // CheckForBaseCombinations reports three in a row.
            int leftR = GetBaseCombinationLength(cell, -1, 0, ref hasWild, out leftClass);
            int rightR = GetBaseCombinationLength(cell, 1, 0, ref hasWild, out rightClass);
            // When the two sides narrowed to different classes they cannot form one line, so only
            // the longer side counts.
            return leftClass != rightClass ? (leftR > rightR ? leftR : rightR) : leftR + rightR;
        }

        /// <summary>
        /// Получить длину комбинации по вертикали
        /// </summary>
        /// <param name="cell"> Ячейка </param>
        /// <returns> Длина комбинации </returns>
        private int GetBaseCombinationLengthY(Cell cell)
        {
            HeroClass topClass, bottomClass;
            bool hasWild = cell.IsWild;
            int topR = GetBaseCombinationLength(cell, 0, -1, ref hasWild, out topClass);
            int bottomR = GetBaseCombinationLength(cell, 0, 1, ref hasWild, out bottomClass);
            return topClass != bottomClass ? (topR > bottomR ? topR : bottomR) : topR + bottomR;
        }

        /// <summary>
        /// Проверить наличие комбинаций рун
        /// </summary>
        /// <param name="cell"> Ячейка </param>
        /// <returns> Есть ли возможность комбинации </returns>
        public bool CheckForBaseCombinations(Cell cell)
        {
            // A length above 1 means at least two matching neighbours in a line, three runes
            // counting the cell itself.
            return GetBaseCombinationLengthX(cell) > 1
                || GetBaseCombinationLengthY(cell) > 1;
        }

        /// <summary>
        /// Турториальный ли этот матч3
        /// </summary>
        public bool Tutorial { get; private set; }

        /// <summary>
        /// Количество ячеек по горизонтали
        /// </summary>
        public int Width { get; private set; }
        /// <summary>
        /// Количество ячеек по вертикали
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Ячейки
        /// </summary>
        public Cell[] Cells
        {
            get { return cells; }
        }

        /// <summary>
        /// Генератор случайных величин
        /// </summary>
        public GameRandom Random { get; private set; }

        /// <summary>
        /// Менеджер событий
        /// </summary>
        public Manager Events { get; private set; }
        /// <summary>
        /// Механики
        /// </summary>
        public Mechanics.Mechanics Mechanics { get; private set; }

        /// <summary>
        /// Аваланч на лево или на право, операция исключающего или не возможна .. ^..
        /// </summary>
        internal bool AvalancheVectorIsLeft { get; set; }
        /// <summary>
        /// Аваланч на лево или на право, операция исключающего или не возможна .. ^..
        /// </summary>
        internal bool AvalancheVectorIsRight
        {
            // Mirror of AvalancheVectorIsLeft, with no storage of its own.
            get { return !AvalancheVectorIsLeft; }
            set { AvalancheVectorIsLeft = !value; }
        }

        /// <summary>
        /// Получить итератор перебора индексов игрового поля лингвонов,
        /// начиная с верхнего левого угла и заканчивая правым нижним углом
        /// </summary>
        public IEnumerable<int> FromTopToBottom
        {
            get
            {
                // These iterators yield coordinates, not flat indices. FromTopToBottom gives y
                // from Height - 1 down to 0, and ToString and Difference print rows in that order.
                for (int y = Height - 1; y > -1; --y)
                    yield return y;
            }
        }
        /// <summary>
        /// Получить итератор перебора индексов игрового поля лингвонов,
        /// начиная с левого нижнего угла и заканчивая правым верхнним углом
        /// </summary>
        public IEnumerable<int> FromBottomToTop
        {
            get
            {
                for (int y = 0, h = Height; y < h; ++y)
                    yield return y;
            }
        }
        /// <summary>
        /// Получить итератор перебора индексов игрового поля лингвонов,
        /// начиная с верхнего левого угла и заканчивая правым нижним углом
        /// </summary>
        public IEnumerable<int> FromLeftToRight
        {
            get
            {
                for (int x = 0, w = Width; x < w; ++x)
                    yield return x;
            }
        }
        /// <summary>
        /// Получить итератор перебора индексов игрового поля лингвонов,
        /// начиная с верхнего правого угла и заканчивая левым нижним углом
        /// </summary>
        public IEnumerable<int> FromRightToLeft
        {
            get
            {
                for (int x = Width - 1; x > -1; --x)
                    yield return x;
            }
        }

        /// <summary>
        /// Установить шанс на появление класса
        /// </summary>
        public void SetChances(IEnumerable<KeyValuePair<HeroClass, int>> runeChances)
        {
            generator.SetChances(runeChances);
        }
        public void SetChances(List<RuneWeight> runeChances)
        {
            generator.SetChances(runeChances);
        }
        /// <summary>
        /// Получить ячейку по её индексу
        /// </summary>
        /// <param name="id"> Индекс ячейки </param>
        /// <returns> Ячейка </returns>
        public Cell GetCell(int id)
        {
            // Any index outside 0 to Length - 1 gives null instead of an exception.
            return cells == null || id <= -1 || id >= cells.Length ? null : cells[id];
        }

        /// <summary>
        /// Получить ячейку по её координатам
        /// </summary>
        /// <param name="x"> Горизонталь </param>
        /// <param name="y"> Вертикаль </param>
        public Cell GetCell(int x, int y)
        {
            // Each coordinate is checked on its own, so an x past the row end gives null instead
            // of wrapping. With Width 5, (5,0) would otherwise be index 5, the cell (0,1).
            return x < 0 || y < 0 || x >= Width || y >= Height ? null : GetCell(x + y * Width);
        }
        /// <summary>
        /// Обменять руны местами
        /// </summary>
        /// <param name="a"> Первая руна </param>
        /// <param name="b"> Вторая руна </param>
        public void SwapRunes(Rune a, Rune b)
        {
            // A null rune, or a rune without a cell, stands for a null cell.
            SwapRunes(a == null ? null : a.Cell, b == null ? null : b.Cell);
        }

        public void SwapRunes(Cell a, Cell b)
        {
            // Either cell may be null: swapping a rune with null unlinks it and empties its cell.
            // Passing the same cell twice does nothing.
            if ((a == null && b == null) || a == b)
                return;
            Rune runeA = a == null ? null : a.Rune;
            Rune runeB = b == null ? null : b.Rune;
            if (runeA != null)
                runeA.Cell = b;
            if (runeB != null)
                runeB.Cell = a;
            if (a != null)
                a.Rune = runeB;
            if (b != null)
                b.Rune = runeA;
        }

        /// <summary>
        /// The ForEach helpers do nothing for a null action and skip null entries in cells.
        /// </summary>
        public void ForEachCell(Action<Cell> action)
        {
            if (action == null || cells == null)
                return;
            foreach (var cell in cells)
                if (cell != null)
                    action(cell);
        }

        public void ForEachEmptyCell(Action<Cell> action)
        {
            if (action == null || cells == null)
                return;
            foreach (var cell in cells)
                if (cell != null && cell.IsEmpty)
                    action(cell);
        }

        public void ForEachNotEmptyCell(Action<Cell> action)
        {
            if (action == null || cells == null)
                return;
            foreach (var cell in cells)
                if (cell != null && !cell.IsEmpty)
                    action(cell);
        }

        public void ForEachRune<T>(Action<T> action, bool typesEquals = false)
            where T : Rune
        {
            if (action == null || cells == null)
                return;
            // With typesEquals true, the rune's runtime type must equal T exactly, so runes of
            // types derived from T are skipped.
            foreach (var cell in cells)
                if (cell != null && !cell.IsEmpty && cell.RuneIs<T>())
                    if (!typesEquals || cell.Rune.GetType().Equals(typeof(T)))
                        action(cell.RuneAs<T>());
        }

        public void ForEachRune<T>(Action<T> action, HeroClass @class)
            where T : Rune
        {
            if (action == null || cells == null)
                return;
            foreach (var cell in cells)
                if (cell != null && cell.RuneIs<T>() && cell.Class.Intersects(@class))
                    action(cell.RuneAs<T>());
        }

        public void ForEachRune(Cell center, Axis axis, int radius, Action<Rune> action)
        {
            // A negative radius is treated as 0.
            radius = radius <= -1 ? 0 : radius;
            // These are the bounds of a box around center; rows and columns outside the board are
            // skipped because GetCell returns null for them.
            int minX = center.X - radius,
                minY = center.Y - radius,
                maxX = center.X + radius,
                maxY = center.Y + radius;

            // Axis is tested as bit flags, so both passes can run. Horizontal visits every full
            // row from center.Y - radius to center.Y + radius, and Vertical every full column in
            // the matching x range. A rune lying on both is visited twice.
            if ((axis & Axis.Horizontal) == Axis.Horizontal)
                for (int i = minY; i <= maxY; ++i)
                    for (int x = 0, w = Width; x < w; ++x)
                    {
                        Cell cell = GetCell(x, i);
                        if (cell != null && !cell.IsEmpty)
                            action(cell.Rune);
                    }

            if ((axis & Axis.Vertical) == Axis.Vertical)
                for (int i = minX; i <= maxX; ++i)
                    for (int y = 0, h = Height; y < h; ++y)
                    {
                        Cell cell = GetCell(i, y);
                        if (cell != null && !cell.IsEmpty)
                            action(cell.Rune);
                    }

            // With a radius above 0, a diamond one step wider than the radius is added. For radius
            // 1 around (3,3), rows 1 to 5 get half-widths 0, 1, 2, 1 and 0, covering every cell
            // with |dx| + |dy| <= 2.
            if (radius > 0)
            {
                minY -= 1;
                maxY += 1;
                for (int y = minY, sub = 0; y <= maxY;)
                {
                    for (int x = center.X - sub; x <= center.X + sub; ++x)
                    {
                        Cell cell = GetCell(x, y);
                        if (cell != null && !cell.IsEmpty)
                            action(cell.Rune);
                    }
                    y += 1;
                    // y is advanced before the test, so the half-width grows up to center.Y and
                    // shrinks after it.
                    sub += y <= center.Y ? 1 : -1;
                }
            }
        }

        public int RunesCount(HeroClass @class, bool useFlags = true)
        {
            int count = 0;
            foreach (var cell in cells)
                if (cell != null)
                {
                    HeroClass cellClass = cell.Class;
                    // A cell counts when its class equals @class exactly or, with useFlags, when
                    // cellClass.Contains(@class).
                    if (cellClass == @class || (useFlags && cellClass.Contains(@class)))
                        count++;
                }
            return count;
        }

        public int RunesCount<T>()
           where T : Rune
        {
            int count = 0;
            foreach (var cell in cells)
                if (cell != null && cell.RuneIs<T>())
                    count++;
            return count;
        }

        public int RunesCount<T>(HeroClass @class, bool useFlags = true)
            where T : Rune
        {
            int count = 0;
            // Same test as the non-generic overload, limited to cells for which RuneIs<T> holds.
            foreach (var cell in cells)
                if (cell != null && cell.RuneIs<T>())
                {
                    HeroClass cellClass = cell.Class;
                    if (cellClass == @class || (useFlags && cellClass.Contains(@class)))
                        count++;
                }
            return count;
        }

        public bool IsDifferent(Field other)
        {
            // A null other, or a board of a different size, is reported as not different.
            // Otherwise the scan stops at the first cell whose runes differ by RunesEquals.
            if (other == null || other.Width != Width || other.Height != Height)
                return false;
            foreach (var indexY in FromTopToBottom)
                foreach (var indexX in FromLeftToRight)
                    if (!GetCell(indexX, indexY).RunesEquals(other.GetCell(indexX, indexY)))
                        return true;
            return false;
        }

        public string Difference(Field other)
        {
            if (cells.Length < 1)
                return "Invalid field";
            // Without a difference, including the mismatched-size case that IsDifferent reports as
            // false, the output is plain ToString.
            if (other == null || !IsDifferent(other))
                return ToString();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Field:\n{");
            foreach (var y in FromTopToBottom)
            {
                stringBuilder.Append("\n\t");
                foreach (var x in FromLeftToRight)
                {
                    Cell cell = GetCell(x, y);
                    bool equals = cell.RunesEquals(other.GetCell(x, y));
                    // A differing cell gets a leading '!', and the padding thresholds below drop
                    // by one in that case so the tab columns line up. For example, a simple class
                    // name gets two tabs when shorter than 4 characters, but only when shorter
                    // than 3 once marked.
                    if (!equals)
                        stringBuilder.Append('!');
                    if (cell.IsEmpty)
                        stringBuilder.Append("-\t\t");
                    else if (cell.IsSimple)
                    {
                        string classString = cell.Class.ToShortString();
                        if (classString.Length < (equals ? 4 : 3))
                        {
                            stringBuilder.Append(classString);
                            stringBuilder.Append("\t\t");
                        }
                        else
                        {
                            stringBuilder.Append(classString);
                            stringBuilder.Append('\t');
                        }
                    }
                    else if (cell.IsWild)
                        stringBuilder.Append("wild\t");
                    else if (cell.IsBonus)
                    {
                        string classString = cell.Class.ToShortString();
                        stringBuilder.Append(classString);
                        // Bonus entries pad the class name with spaces to 7 characters, or 6 after
                        // '!', before the kind letter: E for a bomb, V or H for a line axis, and ?
                        // otherwise.
                        for (int i = classString.Length; i < (equals ? 7 : 6); ++i)
                            stringBuilder.Append(' ');
                        if (cell.Rune is RuneBonusBomb)
                            stringBuilder.Append('E');
                        else if (cell.Rune is RuneBonusLine)
                        {
                            switch (cell.RuneAs<RuneBonusLine>().Axis)
                            {
                                case Axis.Vertical:
                                    stringBuilder.Append('V');
                                    break;
                                case Axis.Horizontal:
                                    stringBuilder.Append('H');
                                    break;
                                default:
                                    stringBuilder.Append('?');
                                    break;
                            }
                        }
                        else
                            stringBuilder.Append('?');
                        stringBuilder.Append('\t');
                    }
                    else if (cell.IsSuper)
                    {
                        if (cell.RuneIs<RuneSuperCleanUp>())
                            stringBuilder.Append("cleanup\t");
                        else
                            stringBuilder.Append("?\t");
                    }
                    else
                        stringBuilder.Append("?\t\t");
                }
            }
            stringBuilder.Append("\n}");
            return stringBuilder.ToString();
        }

        public override string ToString()
        {
            if (cells.Length < 1)
                return "Invalid field";
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Field:\n{");
            // Rows print from y = Height - 1 down to 0, cells left to right, in the same layout as
            // Difference but without the '!' marks.
            foreach (var y in FromTopToBottom)
            {
                stringBuilder.Append("\n\t");
                foreach (var x in FromLeftToRight)
                {
                    Cell cell = GetCell(x, y);
                    if (cell.IsEmpty)
                        stringBuilder.Append("-\t\t");
                    else if (cell.IsSimple)
                    {
                        string classString = cell.Class.ToShortString();
                        if (classString.Length < 4)
                        {
                            stringBuilder.Append(classString);
                            stringBuilder.Append("\t\t");
                        }
                        else
                        {
                            stringBuilder.Append(classString);
                            stringBuilder.Append('\t');
                        }
                    }
                    else if (cell.IsWild)
                        stringBuilder.Append("wild\t");
                    else if (cell.IsBonus)
                    {
                        string classString = cell.Class.ToShortString();
                        stringBuilder.Append(classString);
                        for (int i = classString.Length; i < 7; ++i)
                            stringBuilder.Append(' ');
                        if (cell.Rune is RuneBonusBomb)
                            stringBuilder.Append('E');
                        else if (cell.Rune is RuneBonusLine)
                        {
                            switch (cell.RuneAs<RuneBonusLine>().Axis)
                            {
                                case Axis.Vertical:
                                    stringBuilder.Append('V');
                                    break;
                                case Axis.Horizontal:
                                    stringBuilder.Append('H');
                                    break;
                                default:
                                    stringBuilder.Append('?');
                                    break;
                            }
                        }
                        else
                            stringBuilder.Append('?');
                        stringBuilder.Append('\t');
                    }
                    else if (cell.IsSuper)
                    {
                        if (cell.RuneIs<RuneSuperCleanUp>())
                            stringBuilder.Append("cleanup\t");
                        else
                            stringBuilder.Append("?\t");
                    }
                    else
                        stringBuilder.Append("?\t\t");
                }
            }
            stringBuilder.Append("\n}");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Plans a class per cell in its own flat HeroClass array indexed like the board, where
        /// None means not yet planned. Weighted draws come from classTable using the field's
        /// GameRandom. Avalanche, TryFall, Generate and Shuffle read the plan back through Get.
        /// </summary>
        private sealed class Generator
        {
            private readonly int w, h;
            private readonly GameRandom rnd;
            private readonly HeroClass[] cells;
            private readonly RandomChances<HeroClass> classTable = new RandomChances<HeroClass>();
            /// <summary>
            ///  Инициализировать генератор
            /// </summary>
            /// <param name="width"> Ширина </param>
            /// <param name="height"> Высота </param>
            /// <param name="random"> Стандартный Генератор случайных величин </param>
            internal Generator(int width, int height, GameRandom random)
            {
                w = width;
                h = height;
                rnd = random;
                cells = new HeroClass[w * h];
                // Starts with every slot set to None, the value Generate treats as still to be
                // planned.
                Reset();
            }
            /// <summary>
            /// Установить шанс на выковры классов
            /// </summary>
            internal void SetChances(IEnumerable<KeyValuePair<HeroClass, int>> runeChances)
            {
                // Each pair goes to classTable.AddOrChange as weight and then class. Nothing is
                // cleared first, so classes from earlier calls that are absent here stay in the
                // table.
                foreach (var pair in runeChances)
                    classTable.AddOrChange(pair.Value, pair.Key);
            }
            internal void SetChances(List<RuneWeight> runeChances)
            {
                foreach (var pair in runeChances)
                    classTable.AddOrChange(pair.weight, pair.color.ToGameHeroClass());
            }
            /// <summary>
            /// Сбросить текущие данные и предыдущей генерации
            /// </summary>
            internal void Reset()
            {
                for (int i = 0, x = cells.Length; i < x; ++i)
                    cells[i] = HeroClass.None;
            }
            internal void Fill(Field field)
            {
                if(field != null)
                {
                    // Copies the board's current class for every cell, so a later Generate with
                    // resetCurrent false plans only the slots that read None. Indexing matches
                    // because the Field builds the Generator with its own width and height. A null
                    // field leaves the plan as it was.
                    for (int i = 0, x = cells.Length; i < x; ++i)
                        cells[i] = field.GetCell(i).Class;
                }
            }
            /// <summary>
            /// Заполнить поле случайными лингвонами
            /// </summary>
            /// <param name="allowWild"> Сгенерировать сбрасывающие лингвоны? </param>
            /// <param name="resetCurrent"> Сбросить данные о предыдущей генерации? </param>
            internal void Generate(bool allowWild = true, bool resetCurrent = true)
            {
                // Plans every slot still set to None, row by row from index 0, drawing classes
                // until one is acceptable. Any class already set next to the slot counts toward a
                // line, including preset classes on either side after Fill.
                if (resetCurrent)
                    Reset();
                // The local All is the union of every real class, computed once here. When
                // exceptions reaches it, every class has been rejected for this slot.
                HeroClass All = this.All;
                for (int y = 0; y < h; ++y)
                    for (int x = 0; x < w; ++x)
                    {
                        if (cells[x + y * w] != HeroClass.None)
                            continue;
                        HeroClass newClass = HeroClass.None,
                                     exceptions = HeroClass.None;
                        do
                        {
                            newClass = classTable.GetElement(rnd);
                            // A draw of None, of a wild All when wilds are not allowed, or of an
                            // already rejected class is discarded. Inside a do-while, continue
                            // jumps to the loop condition, which stays true while exceptions is
                            // short of All.
                            if (newClass == HeroClass.None || (!allowWild && newClass == HeroClass.All) || exceptions.Contains(newClass))
                                continue;
                            // A wild All is accepted without a line check; any other class is
                            // accepted if it does not make three in a line with its planned
                            // neighbours.
                            if (newClass == HeroClass.All || !CheckForCombinations(x, y, newClass))
                                break;

                            exceptions |= newClass;
                            // Every class makes a line here, so the plan steps back. This slot and
                            // the one before it are cleared, x moves two slots back with row
                            // wrapping and a floor at (0,0), and the class there is rewritten
                            // unchanged once the loop exits. The for loop's ++x then resumes at
                            // the cleared previous slot. Example on width 5: failing at (3,1)
                            // clears (3,1) and (2,1) and resumes at (2,1).
                            if (exceptions == All)
                            {
                                cells[x + y * w] = HeroClass.None;
                                if (--x < 0)
                                {
                                    x = w - 1;
                                    if (--y < 0)
                                    {
                                        y = 0;
                                        x = 0;
                                    }
                                }
                                cells[x + y * w] = HeroClass.None;
                                if (--x < 0)
                                {
                                    x = w - 1;
                                    if (--y < 0)
                                    {
                                        y = 0;
                                        x = 0;
                                    }
                                }
                                newClass = cells[x + y * w];
                            }
                        }
                        while (exceptions != All);
                        cells[x + y * w] = newClass;
                    }
            }
            internal HeroClass Get(int x, int y)
            {
                int offset = x + y * w;
                // Out-of-range offsets give None. Coordinates are not checked on their own, so an
                // x past the row end reads a slot in the next row.
                return offset <= -1 || offset >= cells.Length ? HeroClass.None : cells[offset];
            }
            /// <summary>
            /// Все
            /// </summary>
            private HeroClass All
            {
                get
                {
                    // Union of every HeroClass value except All and None, built by enumerating the
                    // enum.
                    HeroClass all = HeroClass.None;
                    foreach (HeroClass value in Enum.GetValues(typeof(HeroClass)))
                    {
                        if (value == HeroClass.All || value == HeroClass.None)
                            continue;
                        all |= value;
                    }
                    return all;
                }
            }
            /// <summary>
            /// Получить длину комбинации в указанном диапазоне
            /// </summary>
            /// <param name="x"> Смещение по x </param>
            /// <param name="y"> Смещение по y </param>
            /// <param name="dx"> Знак смещения по x </param>
            /// <param name="dy"> Знак смещения по y </param>
            /// <param name="class"> Класс лингвонов </param>
            private int GetComboLength(int x, int y, int dx, int dy, HeroClass @class)
            {
                // Counts consecutive slots in one direction that hold exactly @class. Unlike the
                // board check, a wild All slot does not extend a colour run, and an unplanned None
                // slot ends it.
                int length = 0;
                do
                {
                    x += dx;
                    y += dy;
                    if (x < 0 || x >= w || y < 0 || y >= h)
                        break;
                    HeroClass nextClass = cells[x + y * w];
                    if (nextClass == HeroClass.None || @class != nextClass)
                        break;
                    ++length;
                }
                while (true);
                return length;
            }
            private int GetComboLengthX(int x, int y, HeroClass @class)
            {
                return GetComboLength(x, y, -1, 0, @class)
                    + GetComboLength(x, y, 1, 0, @class);
            }
            private int GetComboLengthY(int x, int y, HeroClass @class)
            {
                return GetComboLength(x, y, 0, -1, @class)
                    + GetComboLength(x, y, 0, 1, @class);
            }
            private bool CheckForCombinations(int x, int y, HeroClass @class)
            {
                // A result above 1 means placing @class here would join at least two equal
                // neighbours in a row or column, three in all. Example: with (0,0) and (1,0)
                // planned as A, placing A at (2,0) gives 2 on the horizontal.
                return GetComboLengthX(x, y, @class) > 1
                    || GetComboLengthY(x, y, @class) > 1;
            }
        }
        /// <summary>
        /// Holds the runes lifted off the board during Shuffle, with a count per class, so that
        /// GenerateCellFromPool can ask for a random rune whose class is still allowed.
        /// </summary>
        private sealed class RunesPool
        {
            private System.Array enumValues;
            /// <summary>
            /// nothing is the complement of the union of all non-All values. Get compares include
            /// against it to detect that every class is excluded.
            /// </summary>
            private HeroClass nothing;
            private List<Rune> runes = new List<Rune>();
            private Dictionary<HeroClass, int> quantities = new Dictionary<HeroClass, int>();
            public RunesPool()
            {
                foreach (HeroClass value in enumValues = Enum.GetValues(typeof(HeroClass)))
                    if (value != HeroClass.All)
                        nothing |= value;
                nothing = (HeroClass)~(int)nothing;
            }
            public void Add(Rune rune)
            {
                if(rune != null)
                {
                    runes.Add(rune);
                    // Counts are keyed by rune.Class. Remove lowers a count but never deletes the
                    // key, and Get treats a count below 1 like a missing key.
                    if (quantities.ContainsKey(rune.Class))
                        quantities[rune.Class]++;
                    else
                        quantities.Add(rune.Class, 1);
                }
            }
            public void Remove(Rune rune)
            {
                if(rune != null)
                {
                    int index;
                    // A rune that is not in the list leaves the counts untouched.
                    if((index=runes.IndexOf(rune)) > -1)
                    {
                        runes.RemoveAt(index);
                        if (quantities.ContainsKey(rune.Class))
                            quantities[rune.Class]--;
                    }
                }
            }
            public Rune Get(HeroClass exclude, GameRandom gameRandom)
            {
                if (runes.Count < 1)
                    return null;
                // Classes with no runes left are added to exclude before drawing, so the draw loop
                // below does not wait on classes that have no runes.
                foreach (HeroClass value in enumValues)
                    if (value != HeroClass.All && !exclude.Contains(value))
                        if(!quantities.ContainsKey(value) || quantities[value] < 1)
                            exclude |= value;
                HeroClass include = (HeroClass)~(int)exclude;
                // When every class is excluded, a rune is returned only if runes of class None are
                // counted; otherwise null tells the caller to backtrack.
                if (include == nothing)
                    if (!quantities.ContainsKey(HeroClass.None) || quantities[HeroClass.None] < 1)
                        return null;
                Rune rune;
                // Picks random runes from the whole list until one's class is contained in
                // include, using Range(0, runes.Count) as the list index.
                do
                    rune = runes[gameRandom.Range(0, runes.Count)];
                while (!include.Contains(rune.Class));
                return rune;
            }
        }
    }
}
