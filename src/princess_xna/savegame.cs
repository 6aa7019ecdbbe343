/*
 * Saves and loads the game progress bytes in a file on a storage device the player picks.
 * start_get_device opens the device selector asynchronously; its callback sets device_state, which
 * callers poll through get_device_state. load and save do nothing until a connected device is
 * held. The file holds a 4-byte version, the progress payload, then two 4-byte checksums of the
 * payload, and load passes the payload on only when the version and both checksums match.
 * Exceptions in either operation are swallowed, and a failed load leaves progress unchanged.
 */
using System;
using System.IO;
using System.Collections;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace princess_xna
{
    public class save_load_t
    {
        const uint version = 0x000F;

        public static save_load_t gi = null;
        public save_load_t()
        {
            // Constructing an instance makes it the shared gi.
            save_load_t.gi = this;
        }

        public enum device_state_t
        {
            invalid,
            getting,
            valid
        }
        public void start_get_device()
        {
            device_state = device_state_t.getting;
            // device is cleared first, so load and save do nothing until the callback supplies a
            // new one.
            device = null;
            Guide.BeginShowStorageDeviceSelector(get_device_cb, state_obj);
        }
        private void get_device_cb(IAsyncResult result)
        {
            device = Guide.EndShowStorageDeviceSelector(result);
            if (device != null)
                device_state = device_state_t.valid;
            else
                device_state = device_state_t.invalid;
        }
        public device_state_t get_device_state() { return device_state; }

        public void load()
        {
            if (device == null || device.IsConnected == false)
                return;

            try
            {
                using (StorageContainer container = device.OpenContainer("MPSMP"))
                {
                    string fname = Path.Combine(container.Path, "gamedata.sav");
                    if (File.Exists(fname) == false)
                        return;
                    using FileStream file = File.Open(fname, FileMode.Open, FileAccess.Read);
                    byte[] data_bytes = new byte[file.Length];
                    file.Read(data_bytes, 0, (int)file.Length);
                    file.Close();

                    // A file shorter than 12 bytes makes these reads or the payload allocation
                    // throw, and the catch below absorbs that.
                    int ver = BitConverter.ToInt32(data_bytes, 0);
                    if (ver != version)
                        return;

                    uint check_hash_0 = BitConverter.ToUInt32(data_bytes, data_bytes.Length - 8);
                    uint check_hash_1 = BitConverter.ToUInt32(data_bytes, data_bytes.Length - 4);
                    // The payload is everything between the 4 leading version bytes and the 8
                    // trailing checksum bytes.
                    byte[] payload = new byte[data_bytes.Length - 12];
                    Array.Copy(data_bytes, 4, payload, 0, payload.Length);

                    uint calc_hash_0, calc_hash_1;
                    calc_check_hashes(payload, out calc_hash_0, out calc_hash_1);
                    if (check_hash_0 != calc_hash_0 || check_hash_1 != calc_hash_1)
                        return;

                    gprogress_t.gi.set_data_bytes(payload);
                }
            }
            catch (Exception)
            {
            }
        }

        public void save()
        {
            if (device == null || device.IsConnected == false)
                return;

            try
            {
                using (StorageContainer container = device.OpenContainer("MPSMP"))
                {
                    byte[] bytes = gprogress_t.gi.get_data_bytes();
                    uint check_hash_0, check_hash_1;
                    calc_check_hashes(bytes, out check_hash_0, out check_hash_1);

                    ArrayList data = new ArrayList();
                    // The checksums cover only the progress bytes and not the version, which
                    // matches what load recomputes.
                    data.AddRange(BitConverter.GetBytes(version));
                    data.AddRange(bytes);
                    data.AddRange(BitConverter.GetBytes(check_hash_0));
                    data.AddRange(BitConverter.GetBytes(check_hash_1));

                    string fname = Path.Combine(container.Path, "gamedata.sav");
                    using FileStream file = File.Open(fname, FileMode.Create, FileAccess.Write);
                    byte[] file_data = (byte[])data.ToArray(typeof(byte));
                    file.Write(file_data, 0, file_data.Length);
                    file.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        private void calc_check_hashes(byte[] bytes, out uint check_hash_0, out uint check_hash_1)
        {
            // Two running hashes are kept. The first starts at 5381 and multiplies by 33 before
            // adding each byte. The second starts at 0 and multiplies by 65599 through the two
            // shifts and the subtraction (64 + 65536 - 1) before adding each byte.
            check_hash_0 = 5381;
            check_hash_1 = 0;
            foreach (byte b in bytes)
            {
                check_hash_0 = ((check_hash_0 << 5) + check_hash_0) + (uint)b;
                check_hash_1 = ((uint)b) + (check_hash_1 << 6) + (check_hash_1 << 16) - check_hash_1;
            }
        }

        private StorageDevice device;
        private device_state_t device_state = device_state_t.invalid;
        private object state_obj = "get_device_obj";
    }
}
