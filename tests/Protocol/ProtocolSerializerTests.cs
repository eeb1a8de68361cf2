using System;
using System.Collections.Generic;
using System.IO;
using Elsarex.Net.Protocol;
using ProtoBuf;
using ProtoBuf.Meta;
using Xunit;

namespace Tests.Protocol
{
    /// <summary>
    /// Part 003's precompiled ProtocolSerializer against protobuf-net's own runtime model of the 002 contracts.
    /// </summary>
    public class ProtocolSerializerTests
    {
        static readonly ProtocolSerializer Model = new ProtocolSerializer();
        static readonly RuntimeTypeModel Reference = RuntimeTypeModel.Create();

        class OtherSlot : Slot { }

        static byte[] Bytes(TypeModel model, object message)
        {
            using (var stream = new MemoryStream())
            {
                model.Serialize(stream, message);
                return stream.ToArray();
            }
        }

        static object Read(byte[] bytes, Type type)
        {
            using (var stream = new MemoryStream(bytes)) return Model.Deserialize(stream, null, type);
        }

        static Slot NewSlot(int id, Item item) { return new Slot { slotId = id, item = item }; }

        static PlayerInfo NewPlayerInfo()
        {
            var inventory = new Inventory { capacity = 4 };
            var item = new Item { prototypeId = 300, itemId = -1, owningHeroId = 2 };
            item.args.Add(new ItemFormulaArgument());
            inventory.slots.Add(NewSlot(0, item));
            inventory.slots.Add(NewSlot(1, null));
            return new PlayerInfo
            {
                playerData = new PlayerData { grade = 3, rank = 1, softMoney = 1000, lifesTimer = 1L << 40, name = "Hero" },
                inventory = inventory,
                maxSquadSize = 3,
                timestamp = 12345
            };
        }

        public static IEnumerable<object[]> Messages()
        {
            var known = new SKnownPlayer
            {
                secureId = "secure",
                localeInfo = new LocaleInfo { language = "en" },
                clientInfo = new ClientPlatformInfo { platform = ClientPlatformType.ANDROID, appVersion = "1.0", devBuild = true },
                playerInfo = NewPlayerInfo()
            };
            known.configs.Add("a");
            known.configs.Add("b");
            yield return new object[] { known };

            var ready = new CReadyToFight { areYouReady = true, enemyId = 7, enemyName = "Bot", enemyRank = 2 };
            ready.enemyHeroes.Add(new SquadMemberData { positionInSquad = 0, heroData = new HeroData { id = 5, level = 2, exp = 40 } });
            ready.enemyHeroes.Add(new SquadMemberData { positionInSquad = 1 });
            yield return new object[] { ready };

            yield return new object[] { new SMove { move = new RuneMovement { position = new Position { x = 2, y = 3 }, direction = MoveDirection.LEFT } } };
            yield return new object[] { new SSelectProfile { userAccessToken = "token", choice = AccountChoice.USE_OLD_ACCOUNT } };
            yield return new object[] { new SSelectProfile { userAccessToken = "token", appId = "app", choice = AccountChoice.USE_CURRENT_ACCOUNT } };
            yield return new object[] { new SPing { clientBuild = "42" } };
            yield return new object[] { new SPing { clientBuild = "42", serverState = false } };
            yield return new object[] { new SReforgeItem { itemId = 9, playerInfo = NewPlayerInfo() } };
        }

        [Theory]
        [MemberData(nameof(Messages))]
        public void Message_is_written_as_protobuf_net_writes_it_and_reads_back_equal(object message)
        {
            byte[] bytes = Bytes(Model, message);
            Assert.Equal(Bytes(Reference, message), bytes);
            object back = Read(bytes, message.GetType());
            Assert.IsType(message.GetType(), back);
            Assert.Equal(bytes, Bytes(Reference, back));
        }

        [Fact]
        public void Optional_fields_read_back_absent_or_present()
        {
            var absent = (SPing)Read(Bytes(Model, new SPing { clientBuild = "42" }), typeof(SPing));
            var present = (SPing)Read(Bytes(Model, new SPing { clientBuild = "42", serverState = false }), typeof(SPing));
            Assert.False(absent.serverStateSpecified);
            Assert.True(present.serverStateSpecified);

            var player = (SReforgeItem)Read(Bytes(Model, new SReforgeItem { itemId = 9, playerInfo = NewPlayerInfo() }), typeof(SReforgeItem));
            Assert.Equal(300, player.playerInfo.inventory.slots[0].item.prototypeId);
            Assert.Null(player.playerInfo.inventory.slots[1].item);
            Assert.True(player.playerInfo.inventory.slots[0].item.owningHeroIdSpecified);
            Assert.False(player.playerInfo.inventory.slots[0].item.itemValueSpecified);
        }

        [Fact]
        public void Values_the_model_cannot_write_are_refused()
        {
            var info = new ClientPlatformInfo { platform = (ClientPlatformType)99, appVersion = "1.0" };
            // The runtime model of protobuf-net 2.4 passes enum values through; the precompiled model maps each one.
            Assert.Throws<ProtoException>(() => Bytes(Model, info));

            var inventory = new Inventory();
            inventory.slots.Add(new OtherSlot { slotId = 1 });
            Assert.Throws<InvalidOperationException>(() => Bytes(Model, inventory));
            Assert.Throws<InvalidOperationException>(() => Bytes(Reference, inventory));
        }
    }
}
